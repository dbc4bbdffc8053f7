/*
 * Base class for bindable objects that raises PropertyChanged by property name.
 */
using System.ComponentModel;

namespace MissingFiles.Binding
{
    internal abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Event Raising

        protected void ReportPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // cannot leave a null between the check and the call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
