/*
 * Runs a list of file copies one after another on the calling thread. Each copy's progress is
 * turned into an aggregate progress event, and each thrown exception becomes an error event
 * instead of stopping the run. For every copy, Execute subscribes to its progress, records it as
 * the current copy under a lock, runs it, then unsubscribes and raises the finished count. Cancel
 * may be called from another thread: it sets a volatile flag that is checked before each copy, and
 * cancels the copy in flight through the same lock.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;

namespace MissingFiles.IO
{
    public sealed class ObservableMultiFileCopy
    {
        readonly ObservableFileCopy[] _copyList;
        ObservableFileCopy _currentFileCopy;
        readonly object _currentFileCopyGuard = new Object();

        readonly long _totalFilesCount;
        long _finishedFilesCount;
        volatile bool _isCancelled;

        public ObservableMultiFileCopy(IEnumerable<ObservableFileCopy> copyList)
        {
            // The input is materialized once, so it is enumerated only a single time and its
            // length fixes the total.
            _copyList = copyList.ToArray();
            _totalFilesCount = _copyList.LongLength;
        }

        #region Events

        public event EventHandler<MultiFileCopyProgressEventArgs> ProgressChanged;
        public event EventHandler<ErrorOccuredEventArgs> ErrorOccured;

        #endregion

        #region Operation Lifetime

        public void Execute()
        {
            // Resets state so the same instance can run again.
            Interlocked.Exchange(ref _finishedFilesCount, 0L);
            _isCancelled = false;

            foreach (ObservableFileCopy fileCopy in _copyList)
            {
                if (_isCancelled)
                {
                    break;
                }

                // The handler is attached only while this copy runs, so only the current copy's
                // progress is forwarded.
                fileCopy.ProgressChanged += FileCopy_ProgressChanged;

                // Published under the lock Cancel uses, so Cancel reaches the copy now running or
                // finds null.
                lock (_currentFileCopyGuard)
                {
                    _currentFileCopy = fileCopy;
                }

                TryExecuteFileCopy(fileCopy);

                fileCopy.ProgressChanged -= FileCopy_ProgressChanged;

                lock (_currentFileCopyGuard)
                {
                    _currentFileCopy = null;
                }
                // Counted even when the copy failed; during the third of five files, progress
                // reports 2 finished.
                Interlocked.Increment(ref _finishedFilesCount);
            }
        }

        public void Cancel()
        {
            _isCancelled = true;
            lock (_currentFileCopyGuard)
            {
                if (_currentFileCopy != null)
                {
                    _currentFileCopy.Cancel();
                }
            }
        }

        #endregion

        #region Event Raising

        void OnProgressChanged(MultiFileCopyProgressEventArgs eventArgs)
        {
            // The local copy keeps a concurrent unsubscribe from nulling the handler between the
            // check and the call.
            var handler = ProgressChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        void OnErrorOccured(ErrorOccuredEventArgs eventArgs)
        {
            var handler = ErrorOccured;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        #endregion

        private void TryExecuteFileCopy(ObservableFileCopy fileCopy)
        {
            // Exceptions are reported, prefixed with the destination path, and swallowed so the
            // remaining copies still run.
            try
            {
                fileCopy.Execute();
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format("{0}: {1}", fileCopy.DestinationFilePath, ex.Message);
                ReportErrorOccured(errorMessage);
            }
        }

        private void FileCopy_ProgressChanged(object sender, FileCopyProgressEventArgs eventArgs)
        {
            // Interlocked.Read gives an atomic 64-bit read even in a 32-bit process.
            long finishedFilesCount = Interlocked.Read(ref _finishedFilesCount);

            ReportProgressChanged(_totalFilesCount, finishedFilesCount, eventArgs);
        }

        private void ReportProgressChanged(long totalFilesCount, long finishedFilesCount, FileCopyProgressEventArgs currentFileProgress)
        {
            var eventArgs = new MultiFileCopyProgressEventArgs(totalFilesCount, finishedFilesCount, currentFileProgress);
            OnProgressChanged(eventArgs);
        }

        private void ReportErrorOccured(string errorMessage)
        {
            var eventArgs = new ErrorOccuredEventArgs(errorMessage);
            OnErrorOccured(eventArgs);
        }
    }
}
