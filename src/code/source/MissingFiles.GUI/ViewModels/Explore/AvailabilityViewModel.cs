/*
 * Tracks whether one entry is available in each directory of a fixed list, exposed by position
 * through an indexer for binding. Setting a flag doesn't store it; instead it forwards a request
 * to the owning entry. The stored flags change only through UpdateAvailability, which notifies
 * bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MissingFiles.Binding;

namespace MissingFiles.ViewModels.Explore {
    internal class AvailabilityViewModel : NotifyPropertyChanged {
        private readonly FileSystemEntryViewModel _entry;
        private readonly DirectoryTargetViewModel[] _allDirectories;
        private readonly Dictionary<DirectoryTargetViewModel, bool> _availableInDirectories;

        public AvailabilityViewModel(FileSystemEntryViewModel entry, IEnumerable<DirectoryTargetViewModel> allDirectories, IEnumerable<DirectoryTargetViewModel> targetDirectories) {
            _entry = entry;
            _allDirectories = allDirectories.ToArray();
            // Flags start true only for directories in targetDirectories. A null targetDirectories
            // leaves all flags false, and a directory repeated in allDirectories makes
            // ToDictionary throw.
            _availableInDirectories = _allDirectories
                .ToDictionary(current => current, current => (targetDirectories != null) && (targetDirectories.Contains(current)));
        }

        public DirectoryTargetViewModel[] AllDirectories {
            get { return _allDirectories; }
        }
        public bool this[int indexer] {
            get {
                if (indexer < 0 || indexer >= _allDirectories.Length) {
                    throw new ArgumentOutOfRangeException("indexer");
                }
                DirectoryTargetViewModel directory = _allDirectories[indexer];
                bool isAvailable;
                if (!_availableInDirectories.TryGetValue(directory, out isAvailable)) { return false; }
                return isAvailable;
            }
            set {
                // Reading the current value first also performs the range check, and an unchanged
                // value sends no request.
                if (this[indexer] == value) { return; }
                if (indexer < 0 || indexer >= _allDirectories.Length) {
                    throw new ArgumentOutOfRangeException("indexer");
                }
                DirectoryTargetViewModel directory = _allDirectories[indexer];
                _entry.AvailabilityChangeRequested(directory, value);
            }
        }

        public void UpdateAvailability(DirectoryTargetViewModel directory, bool value) {
            _availableInDirectories[directory] = value;
            // "Item[]" is the property name that WPF binding uses to refresh values read through
            // an indexer.
            ReportPropertyChanged("Item[]");
        }

        /// <summary>
        /// Returns null when the entry is available in no directory.
        /// </summary>
        public DirectoryTargetViewModel GetSourceDirectory() {
            DirectoryTargetViewModel[] availableIn = GetSourceDirectories();
            DirectoryTargetViewModel result = availableIn.FirstOrDefault();
            return result;
        }
        public DirectoryTargetViewModel[] GetSourceDirectories() {
            DirectoryTargetViewModel[] result = _availableInDirectories
                .Where(current => current.Value)
                .Select(current => current.Key)
                .ToArray();
            return result;
        }
    }
}
