/*
 * Carries a readable error message from a copy operation to its ErrorOccured subscribers.
 */
using System;

namespace MissingFiles.IO
{
    public sealed class ErrorOccuredEventArgs : EventArgs
    {
        readonly string _errorMessage;

        public ErrorOccuredEventArgs(string errorMessage)
        {
            _errorMessage = errorMessage;
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
        }
    }
}
