using System;
using System.Windows.Input;

namespace MissingFiles.Binding
{
    /// <summary>
    /// Minimal ICommand that is always executable and passes the binding parameter to the delegate
    /// it wraps.
    /// </summary>
    internal sealed class Command : ICommand
    {
        readonly Action<object> _execute;

        public Command(Action<object> execute)
        {
            _execute = execute;
        }

        #region ICommand

        /// <summary>
        /// Handler registrations are ignored because CanExecute never changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        #endregion
    }
}
