/*
 * Top-level view model. It wraps each configured bundle in an explore view model, tracks the
 * selected bundle, and runs operations in the background. Each operation is listed while it runs;
 * when it ends it is removed on the UI thread and its errors are moved into the shared Errors
 * collection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using MissingFiles.Binding;
using MissingFiles.Infrastructure;
using MissingFiles.Models;
using MissingFiles.ViewModels.Explore;

namespace MissingFiles.ViewModels
{
    internal sealed class MissingFilesMainViewModel : NotifyPropertyChanged
    {
        readonly ObservableCollection<BackgroundOperation> _operations = new ObservableCollection<BackgroundOperation>();
        readonly ObservableCollection<string> _errors = new ObservableCollection<string>();
        readonly DirectoryBundleExploreViewModel[] _directoryBundles;
        DirectoryBundleExploreViewModel _selectedDirectoryBundle;

        public MissingFilesMainViewModel(IEnumerable<DirectoryBundle> bundles)
        {
            // Each explore view model receives this instance, which is how its entries reach
            // ExecuteImmediateOperation.
            _directoryBundles = bundles
                .Select(current => new DirectoryBundleExploreViewModel(this, current))
                .ToArray();
            // Defaults to the first bundle, or null when no bundles are configured.
            _selectedDirectoryBundle = _directoryBundles.FirstOrDefault();
        }

        #region Properties

        public DirectoryBundleExploreViewModel[] DirectoryBundles
        {
            get { return _directoryBundles; }
        }

        public DirectoryBundleExploreViewModel SelectedDirectoryBundle
        {
            get { return _selectedDirectoryBundle; }
            set
            {
                _selectedDirectoryBundle = value;
                ReportPropertyChanged("SelectedDirectoryBundle");
            }
        }

        public ObservableCollection<BackgroundOperation> Operations
        {
            get { return _operations; }
        }

        public ObservableCollection<string> Errors
        {
            get { return _errors; }
        }

        #endregion

        /// <summary>
        /// Added on the calling thread before the task starts, so the operation is visible at once.
        /// The work runs on the thread pool.
        /// </summary>
        public void ExecuteImmediateOperation(BackgroundOperation operation)
        {
            _operations.Add(operation);
            Task.Run(() =>
            {
                // Execute catches all exceptions itself, so the cleanup below is always reached.
                operation.Execute();
                // The collections are bound to the UI, so removing the operation and copying its
                // errors is done on the UI thread.
                UiThread.Invoke(() =>
                {
                    _operations.Remove(operation);
                    _errors.AddRange(operation.Errors);
                });
            });
        }
    }
}
