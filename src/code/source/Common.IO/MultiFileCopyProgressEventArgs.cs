/*
 * Progress of a multi-file copy: the number of files to copy, how many are finished, and the byte
 * progress of the file in flight.
 */
using System;

namespace MissingFiles.IO
{
    public sealed class MultiFileCopyProgressEventArgs : EventArgs
    {
        readonly long _totalFilesCount;
        readonly long _finishedFilesCount;
        readonly FileCopyProgressEventArgs _currentFileProgress;

        /// <summary>
        /// FileSystemEntryViewModel adds finishedFilesCount and the current file's byte fraction,
        /// then divides by totalFilesCount, so the current file's progress must not be null when
        /// handlers read it.
        /// </summary>
        public MultiFileCopyProgressEventArgs(long totalFilesCount, long finishedFilesCount, FileCopyProgressEventArgs currentFileProgress)
        {
            _totalFilesCount = totalFilesCount;
            _finishedFilesCount = finishedFilesCount;
            _currentFileProgress = currentFileProgress;
        }

        public long TotalFilesCount
        {
            get { return _totalFilesCount; }
        }

        public long FinishedFilesCount
        {
            get { return _finishedFilesCount; }
        }

        public FileCopyProgressEventArgs CurrentFileProgress
        {
            get { return _currentFileProgress; }
        }
    }
}
