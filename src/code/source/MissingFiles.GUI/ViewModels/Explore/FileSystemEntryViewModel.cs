/*
 * Base class for rows of the explore grid. It holds the entry's relative path and an availability
 * view model over the bundle's target directories. When a target is checked, a cancellable
 * background operation is started that builds a copy job through the subclass, maps its progress
 * and errors onto the operation, and on success marks the entry as available in that target on the
 * UI thread.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;

using MissingFiles.Binding;
using MissingFiles.Infrastructure;
using MissingFiles.IO;

namespace MissingFiles.ViewModels.Explore {
    internal abstract class FileSystemEntryViewModel : NotifyPropertyChanged {
        private readonly DirectoryBundleExploreViewModel _explore;
        private readonly string _relativePath;
        private readonly AvailabilityViewModel _availability;

        protected FileSystemEntryViewModel(DirectoryBundleExploreViewModel explore, string relativePath,
            IEnumerable<DirectoryTargetViewModel> availableInDirectories)
        {
            _explore = explore;
            _relativePath = relativePath;
            // Built from the bundle's full target list and the directories the entry was found in,
            // so the row shows one checkbox state per target column.
            _availability = new AvailabilityViewModel(this, explore.TargetDirectories, availableInDirectories);
        }

        public string RelativePath {
            get { return _relativePath; }
        }

        public virtual string Name {
            get { return Path.GetFileName(_relativePath); }
        }

        public AvailabilityViewModel Availability {
            get { return _availability; }
        }

        protected DirectoryBundleExploreViewModel Explore {
            get { return _explore; }
        }

        /// <summary>
        /// Only checking a target starts a copy; unchecking does nothing here.
        /// </summary>
        public void AvailabilityChangeRequested(DirectoryTargetViewModel directory, bool value) {
            if (!value) { return; }
            // The source is chosen on the calling thread before the operation starts, and the
            // background work uses that choice.
            DirectoryTargetViewModel sourceDirectory = _availability.GetSourceDirectory();
            BackgroundOperation copyOperation = new BackgroundOperation(
                (operation, cancelToken) => Copy(operation, cancelToken, sourceDirectory, directory),
                isCancellable: true);
            _explore.ExecuteImmediateOperation(copyOperation);
        }

        protected abstract ObservableDirectoryCopy CreateCopyCommand(BackgroundOperation operation,
            CancellationToken cancelToken, DirectoryTargetViewModel sourceDirectory, DirectoryTargetViewModel targetDirectory);

        private void Copy(BackgroundOperation operation, CancellationToken cancelToken,
            DirectoryTargetViewModel sourceDirectory, DirectoryTargetViewModel targetDirectory)
        {
            ObservableDirectoryCopy copyCommand = CreateCopyCommand(operation, cancelToken, sourceDirectory, targetDirectory);
            bool hasFailed = false;
            // Overall percentage counts finished files plus the current file's fraction. With 4
            // files, 1 finished and 50 of 200 bytes copied, it is 100 × (1 + 0.25) / 4 = 31.25.
            copyCommand.ProgressChanged += (sender, e) => operation.Progress = 100.0 *
                (e.FinishedFilesCount + (double) e.CurrentFileProgress.CopiedBytesCount / e.CurrentFileProgress.TotalBytesCount) /
                e.TotalFilesCount;
            // Any reported error marks the copy as failed, so the checkbox is not set to available
            // afterwards.
            copyCommand.ErrorOccured += (sender, e) => {
                hasFailed = true;
                operation.AddErrors(new[] { e.ErrorMessage });
            };
            // While the copy runs, cancelling the token calls the job's Cancel. Disposing the
            // registration afterwards stops later cancels from reaching a finished job.
            using (cancelToken.Register(copyCommand.Cancel)) {
                copyCommand.Execute();
            }
            // After a cancelled run this throws OperationCanceledException, which
            // BackgroundOperation.Execute swallows, so the availability update below is skipped.
            cancelToken.ThrowIfCancellationRequested();
            if (!hasFailed) {
                // Availability is bound to the grid, so it is updated on the UI thread, and the
                // worker waits until that is done.
                UiThread.Invoke(() => _availability.UpdateAvailability(targetDirectory, true));
            }
        }
    }
}
