/*
 * Bindable wrapper around one unit of background work. The action receives the operation itself,
 * so it can report Progress and add errors, plus a token that CancelCommand or Cancel signals.
 * Execute runs the action and turns failures into error messages rather than throwing. Errors sit
 * in a thread-safe list because they are added on the worker thread and read on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using MissingFiles.Binding;
using MissingFiles.Collections;

namespace MissingFiles.Infrastructure
{
    internal sealed class BackgroundOperation : NotifyPropertyChanged
    {
        readonly Action<BackgroundOperation, CancellationToken> _action;
        readonly bool _isCancellable;
        readonly CancellationTokenSource _cancelTokenSource = new CancellationTokenSource();
        readonly Command _cancelCommand;
        /// <summary>
        /// Written from the worker thread, through AddErrors and the catch in Execute, and read
        /// through Errors on the UI thread, hence the locked list.
        /// </summary>
        readonly ThreadSafeList<string> _errors = new ThreadSafeList<string>();
        double _progress;

        public BackgroundOperation(Action<BackgroundOperation, CancellationToken> action, bool isCancellable)
        {
            _action = action;
            _isCancellable = isCancellable;
            _cancelCommand = new Command(_ => Cancel());
        }

        #region Properties

        public bool IsCancellable
        {
            get { return _isCancellable; }
        }

        public Command CancelCommand
        {
            get { return _cancelCommand; }
        }

        /// <summary>
        /// The setter runs on the worker thread during a copy, so PropertyChanged is raised on that
        /// thread too.
        /// </summary>
        public double Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                ReportPropertyChanged("Progress");
            }
        }

        public string[] Errors
        {
            get { return _errors.ToArray(); }
        }

        #endregion

        #region Operation Lifetime

        /// <summary>
        /// Cancellation ends quietly with no error recorded. Any other exception is reduced to its
        /// message, so callers such as MissingFilesMainViewModel always continue after Execute
        /// returns.
        /// </summary>
        public void Execute()
        {
            try
            {
                _action(this, _cancelTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                _errors.Add(ex.Message);
            }
        }

        /// <summary>
        /// Cancel signals the token whether or not IsCancellable is set; the flag is only exposed
        /// for binding.
        /// </summary>
        public void Cancel()
        {
            _cancelTokenSource.Cancel();
        }

        #endregion

        public void AddErrors(IEnumerable<string> errorMessages)
        {
            foreach (string errorMessage in errorMessages)
            {
                _errors.Add(errorMessage);
            }
        }
    }
}
