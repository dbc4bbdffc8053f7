/*
 * Copies one file to another path in blocks of 64 KiB and raises ProgressChanged after each block
 * is written, so callers can show progress and stop the copy early. Execute opens the source,
 * creates the destination's folder and a new destination file, then hands both streams to
 * CopyBlocks. CopyBlocks loops until the source is used up or Cancel has set the shared flag. If
 * the copy throws, or was cancelled, the partial destination file is deleted.
 */
using System;
using System.IO;

namespace MissingFiles.IO
{
    public sealed class ObservableFileCopy
    {
        const int BlockSize = 64 * 1024;

        readonly string _sourceFilePath;
        readonly string _destinationFilePath;
        /// <summary>
        /// Volatile so that a Cancel call from another thread, or from inside a progress handler,
        /// is seen by the copy loop's next check.
        /// </summary>
        volatile bool _isCancelled;

        public ObservableFileCopy(string sourceFilePath, string destinationFilePath)
        {
            _sourceFilePath = sourceFilePath;
            _destinationFilePath = destinationFilePath;
        }

        #region Properties

        public string SourceFilePath
        {
            get { return _sourceFilePath; }
        }

        public string DestinationFilePath
        {
            get { return _destinationFilePath; }
        }

        #endregion

        #region Events

        public event EventHandler<FileCopyProgressEventArgs> ProgressChanged;

        #endregion

        #region Operation Lifetime

        public void Execute()
        {
            using (FileStream source = new FileStream(_sourceFilePath, FileMode.Open, FileAccess.Read))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_destinationFilePath));
                // CreateNew throws if the destination already exists, so an existing file is never
                // overwritten. The stream is opened before the try, so that failure cannot reach
                // the catch that deletes the destination.
                FileStream destination = new FileStream(_destinationFilePath, FileMode.CreateNew, FileAccess.Write);
                try
                {
                    using (destination)
                    {
                        CopyBlocks(source, destination);
                    }
                }
                catch
                {
                    File.Delete(_destinationFilePath);
                    throw;
                }
            }

            // This runs after the destination stream has been disposed, so the file is closed
            // before it is deleted.
            if (_isCancelled)
            {
                File.Delete(_destinationFilePath);
            }
        }

        public void Cancel()
        {
            _isCancelled = true;
        }

        #endregion

        #region Event Raising

        void OnProgressChanged(FileCopyProgressEventArgs eventArgs)
        {
            var handler = ProgressChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        #endregion

        private void CopyBlocks(FileStream source, FileStream destination)
        {
            byte[] buffer = new byte[BlockSize];
            long totalBytesCount = source.Length;
            long copiedBytesCount = 0L;
            int readBytesCount;

            // Cancellation is checked before each read. When a handler calls Cancel on the first
            // event of a 200000-byte copy, only 65536 bytes are written and the loop ends.
            while (!_isCancelled && (readBytesCount = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                destination.Write(buffer, 0, readBytesCount);
                copiedBytesCount += readBytesCount;
                // For a 150000-byte source, the events report 65536, 131072 and then 150000 bytes
                // copied, each out of 150000.
                OnProgressChanged(new FileCopyProgressEventArgs(totalBytesCount, copiedBytesCount));
            }
        }
    }
}
