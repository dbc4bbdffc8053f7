/*
 * Runs a copy job in two phases: it creates the listed directories first, then runs a multi-file
 * copy. Errors from either phase arrive through one ErrorOccured event without stopping the job.
 * Progress comes straight from the multi-file copy, and Cancel can be called from another thread
 * to stop it between directories or during the file phase.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MissingFiles.IO
{
    public sealed class ObservableDirectoryCopy
    {
        readonly string[] _directoriesToCreate;
        readonly ObservableMultiFileCopy _multiFileCopy;
        /// <summary>
        /// Volatile so that a Cancel made on another thread is seen by the loop in Execute.
        /// </summary>
        volatile bool _isCancelled;

        public ObservableDirectoryCopy(IEnumerable<string> directoriesToCreate, IEnumerable<ObservableFileCopy> copiesToRun)
        {
            _directoriesToCreate = directoriesToCreate.ToArray();
            _multiFileCopy = new ObservableMultiFileCopy(copiesToRun);
            // Forwards file-copy errors so that subscribers see directory and file failures
            // through one event.
            _multiFileCopy.ErrorOccured += (sender, eventArgs) => OnErrorOccured(eventArgs);
        }

        #region Events

        /// <summary>
        /// Handlers attach directly to the inner multi-file copy, so progress reports cover only
        /// the file phase.
        /// </summary>
        public event EventHandler<MultiFileCopyProgressEventArgs> ProgressChanged
        {
            add { _multiFileCopy.ProgressChanged += value; }
            remove { _multiFileCopy.ProgressChanged -= value; }
        }

        public event EventHandler<ErrorOccuredEventArgs> ErrorOccured;

        #endregion

        #region Operation Lifetime

        /// <summary>
        /// Directories are created before files so that each target folder exists when its files
        /// are copied. The flag is checked before each directory and again before the file phase.
        /// </summary>
        public void Execute()
        {
            foreach (string directoryPath in _directoriesToCreate)
            {
                if (_isCancelled)
                {
                    return;
                }
                TryCreateDirectory(directoryPath);
            }

            if (!_isCancelled)
            {
                _multiFileCopy.Execute();
            }
        }

        /// <summary>
        /// Sets the flag for the directory loop and also forwards the cancel to the file copy, in
        /// case it is already running.
        /// </summary>
        public void Cancel()
        {
            _isCancelled = true;
            _multiFileCopy.Cancel();
        }

        #endregion

        #region Event Raising

        void OnErrorOccured(ErrorOccuredEventArgs eventArgs)
        {
            var handler = ErrorOccured;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        #endregion

        /// <summary>
        /// A failed directory is reported as "path: message" and skipped, so the remaining
        /// directories and the files still run.
        /// </summary>
        private void TryCreateDirectory(string directoryPath)
        {
            try
            {
                Directory.CreateDirectory(directoryPath);
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format("{0}: {1}", directoryPath, ex.Message);
                OnErrorOccured(new ErrorOccuredEventArgs(errorMessage));
            }
        }
    }
}
