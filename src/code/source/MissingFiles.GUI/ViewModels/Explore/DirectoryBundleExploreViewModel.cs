/*
 * Backs the explore view of one directory bundle: it lists the merged, non-recursive contents of
 * the current relative path and lets the user filter them by name. Every change of path and every
 * refresh runs LoadFiles, which hands a cancellable background operation to the main view model.
 * That operation lists the bundle, builds entry view models, and replaces Entries inside
 * UiThread.Invoke. Target directory view models are created once and shared by later loads under a
 * lock. Filtering happens only in EntriesView, through a glob built from EntriesFilter, without
 * reloading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Data;

using MissingFiles.Binding;
using MissingFiles.Collections;
using MissingFiles.Extensions;
using MissingFiles.Filters.Glob;
using MissingFiles.Infrastructure;
using MissingFiles.Models;

namespace MissingFiles.ViewModels.Explore {
    internal class DirectoryBundleExploreViewModel : NotifyPropertyChanged {

        private readonly MissingFilesMainViewModel _mainViewModel;
        private readonly DirectoryBundle _directoryBundle;
        private readonly object _targetDirectoriesGuard = new object();
        /// <summary>
        /// _targetDirectories and _targetDirectoriesLoaded are read and written under
        /// _targetDirectoriesGuard, because they are touched both inside and outside
        /// UiThread.Invoke.
        /// </summary>
        private readonly ObservableCollection<DirectoryTargetViewModel> _targetDirectories
            = new ObservableCollection<DirectoryTargetViewModel>();
        private bool _targetDirectoriesLoaded;
        private readonly ObservableCollection<FileSystemEntryViewModel> _entries
            = new ObservableCollection<FileSystemEntryViewModel>();
        private readonly ICollectionView _entriesView;
        private readonly Command _refreshFilesCommand;

        private string _currentPath = string.Empty;
        private string _entriesFilter = string.Empty;
        private GlobFilter _globFilter;

        public DirectoryBundleExploreViewModel(
            MissingFilesMainViewModel mainViewModel, DirectoryBundle directoryBundle)
        {
            _mainViewModel = mainViewModel;
            _directoryBundle = directoryBundle;

            // The filter delegate applies only to the default view; Entries itself always holds
            // every loaded entry.
            _entriesView = CollectionViewSource.GetDefaultView(_entries);
            _entriesView.Filter = FilterEntry;

            // Loading starts as soon as the view model is built, for the root path.
            LoadFiles();
            _refreshFilesCommand = new Command(_ => LoadFiles());
        }

        public DirectoryBundle DirectoryBundle {
            get { return _directoryBundle; }
        }

        public ObservableCollection<DirectoryTargetViewModel> TargetDirectories {
            get { return _targetDirectories; }
        }

        public ObservableCollection<FileSystemEntryViewModel> Entries {
            get { return _entries; }
        }

        public ICollectionView EntriesView {
            get { return _entriesView; }
        }

        public string CurrentPath {
            get { return _currentPath; }
            private set {
                // The new value is normalized by AsPath before the comparison, and only a real
                // change raises the notification and reloads.
                string newPath = value.AsPath();
                if (_currentPath == newPath) { return; }
                _currentPath = newPath;
                ReportPropertyChanged("CurrentPath");
                LoadFiles();
            }
        }

        public string EntriesFilter {
            get { return _entriesFilter; }
            set {
                if (_entriesFilter == value) { return; }
                _entriesFilter = value;
                ReportPropertyChanged("EntriesFilter");
                // The glob is rebuilt before the view refreshes, so FilterEntry sees the new
                // pattern.
                UpdateGlobFilter();
                _entriesView.Refresh();
            }
        }

        public Command RefreshFilesCommand {
            get { return _refreshFilesCommand; }
        }

        public void DirectorySelected(DirectoryEntryViewModel directoryEntry) {
            if (directoryEntry != null) {
                // A null selection returns to the root path.
                CurrentPath = directoryEntry.RelativePath;
            } else {
                CurrentPath = string.Empty;
            }
        }
        public void ExecuteImmediateOperation(BackgroundOperation operation) {
            _mainViewModel.ExecuteImmediateOperation(operation);
        }

        private void LoadFiles() {
            BackgroundOperation loaderOperation = new BackgroundOperation(LoadFilesAsynchronously,
                isCancellable: true);
            _mainViewModel.ExecuteImmediateOperation(loaderOperation);
        }
        /// <summary>
        /// Reads _currentPath when it runs, so it lists whatever path is current at that moment.
        /// Errors from the listing are attached to this operation.
        /// </summary>
        private void LoadFilesAsynchronously(BackgroundOperation operation, CancellationToken cancelToken) {
            cancelToken.ThrowIfCancellationRequested();

            DirectoryTargetViewModel[] targetDirectories = GetTargetDirectories();

            MergedDirectoryContents result = _directoryBundle.GetMergedDirectoryContents(
                _currentPath, recursive: false, cancelToken: cancelToken);

            // Each entry is paired with the target view models whose Directory appears in its
            // AvailableInDirectories. For example, an entry found in directories A and C gets the
            // view models for A and C.
            List<FileSystemEntryViewModel> fileSystemEntryViewModels =
                result.Entries
                    .Where(current => current != null)
                    .Select(current => new { current = current,
                        availableInDirectories = targetDirectories
                            .Where(currentTargetDirectory =>
                                current.AvailableInDirectories.Contains(currentTargetDirectory.Directory)) })
                    .Select(e => CreateViewModel(e.current, e.availableInDirectories))
                    .ToList();

            bool isAtRootPath = string.IsNullOrEmpty(_currentPath);
            if (!isAtRootPath) {
                AddParentDirectoryReference(targetDirectories, fileSystemEntryViewModels);
            }

            UiThread.Invoke(() => {
                operation.AddErrors(result.ErrorMessages);
                // DeferRefresh makes the view refresh once after Clear and AddRange, instead of
                // once per change.
                using (_entriesView.DeferRefresh()) {
                    _entries.Clear();
                    _entries.AddRange(fileSystemEntryViewModels);
                }
            });
        }

        private DirectoryTargetViewModel[] GetTargetDirectories() {
            DirectoryTargetViewModel[] targetDirectories;
            lock (_targetDirectoriesGuard) {
                // Once the directories are loaded, callers get a copy of the shared collection, so
                // the same view model instances serve every load.
                if (_targetDirectoriesLoaded) { return _targetDirectories.ToArray(); }

                targetDirectories = _directoryBundle.Directories
                    .Select(current => new DirectoryTargetViewModel(current))
                    .ToArray();
            }
            // The collection is filled inside UiThread.Invoke, and the flag is set there too, so
            // it becomes true only after the collection holds the new view models.
            UiThread.Invoke(() => {
                lock (_targetDirectoriesGuard) {
                    _targetDirectories.Clear();
                    _targetDirectories.AddRange(targetDirectories);
                    _targetDirectoriesLoaded = true;
                }
            });
            return targetDirectories;
        }
        private FileSystemEntryViewModel CreateViewModel(FileSystemEntry entry,
            IEnumerable<DirectoryTargetViewModel> availableInDirectories)
        {
            if (entry is DirectoryEntry) {
                return new DirectoryEntryViewModel(this, entry.RelativePath,
                    isParentReference: false, availableInDirectories: availableInDirectories);
            } else if (entry is FileEntry) {
                return new FileEntryViewModel(this, entry.RelativePath,
                    availableInDirectories: availableInDirectories);
            } else {
                // Entries of any other kind produce null.
                return null;
            }
        }
        private void AddParentDirectoryReference(
            DirectoryTargetViewModel[] targetDirectories, List<FileSystemEntryViewModel> fileSystemEntryViewModels)
        {
            // Path.GetDirectoryName gives the parent relative path: for example, "a/b" becomes
            // "a", and "a" becomes an empty string, which is the root.
            string parentDirectory = Path.GetDirectoryName(_currentPath);
            // The parent reference is marked as available in every target directory and always
            // ends up first in the list.
            DirectoryEntryViewModel parentDirectoryViewModel = new DirectoryEntryViewModel(this, parentDirectory,
                isParentReference: true, availableInDirectories: targetDirectories);

            if (fileSystemEntryViewModels.Count > 0) {
                fileSystemEntryViewModels.Insert(0, parentDirectoryViewModel);
            } else {
                fileSystemEntryViewModels.Add(parentDirectoryViewModel);
            }
        }

        private void UpdateGlobFilter() {
            if ((string.IsNullOrEmpty(_entriesFilter))) {
                _globFilter = null;
                return;
            }

            // Wrapping the text in stars turns it into a substring match; for example, "doc"
            // becomes "*doc*".
            string globPattern = string.Format("*{0}*", _entriesFilter);
            _globFilter = new GlobFilter(globPattern);
        }
        private bool FilterEntry(object item) {
            // Without a glob, or when the glob isn't filtering, every item shows. The parent
            // reference always shows, items that aren't entry view models never do, and all other
            // entries are tested by Name.
            if (_globFilter == null || !_globFilter.IsFiltering) { return true; }
            if (item is DirectoryEntryViewModel) {
                DirectoryEntryViewModel directoryEntryViewModel = item as DirectoryEntryViewModel;
                if (directoryEntryViewModel.IsParentReference) { return true; }
            }
            if (!(item is FileSystemEntryViewModel)) { return false; }

            bool passes = _globFilter.Passes(((FileSystemEntryViewModel) item).Name);
            return passes;
        }
    }
}
