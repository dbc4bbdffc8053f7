/*
 * Progress of copying a single file: its total size in bytes and how many bytes have been copied
 * so far.
 */
using System;

namespace MissingFiles.IO
{
    public sealed class FileCopyProgressEventArgs : EventArgs
    {
        readonly long _totalBytesCount;
        readonly long _copiedBytesCount;

        /// <summary>
        /// These values feed the fraction of the current file in FileSystemEntryViewModel: 50
        /// copied of 200 total counts as a quarter of a file.
        /// </summary>
        public FileCopyProgressEventArgs(long totalBytesCount, long copiedBytesCount)
        {
            _totalBytesCount = totalBytesCount;
            _copiedBytesCount = copiedBytesCount;
        }

        public long TotalBytesCount
        {
            get { return _totalBytesCount; }
        }

        public long CopiedBytesCount
        {
            get { return _copiedBytesCount; }
        }
    }
}
