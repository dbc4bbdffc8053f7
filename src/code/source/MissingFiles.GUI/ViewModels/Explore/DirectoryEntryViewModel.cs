/*
 * Directory row of the explore grid, which may also be the ".." row for the parent. To copy it,
 * the directory's merged contents are listed recursively across the bundle, with any listing
 * errors added to the operation. An entry for the directory itself is put first, and the bundle
 * builds one directory-copy job toward the chosen target from that list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using MissingFiles.Infrastructure;
using MissingFiles.IO;
using MissingFiles.Models;

namespace MissingFiles.ViewModels.Explore {
    internal sealed class DirectoryEntryViewModel : FileSystemEntryViewModel {
        private readonly bool _isParentReference;

        public DirectoryEntryViewModel(DirectoryBundleExploreViewModel explore, string relativePath,
            bool isParentReference, IEnumerable<DirectoryTargetViewModel> availableInDirectories)
            : base(explore, relativePath, availableInDirectories)
        {
            _isParentReference = isParentReference;
        }

        public bool IsParentReference {
            get { return _isParentReference; }
        }

        public override string Name {
            get { return _isParentReference ? ".." : base.Name; }
        }

        protected override ObservableDirectoryCopy CreateCopyCommand(BackgroundOperation operation,
            CancellationToken cancelToken, DirectoryTargetViewModel sourceDirectory, DirectoryTargetViewModel targetDirectory)
        {
            DirectoryBundle directoryBundle = Explore.DirectoryBundle;
            // Listing errors are added to the operation right away, so they are reported even if
            // the copy later succeeds.
            MergedDirectoryContents contents = directoryBundle.GetMergedDirectoryContents(
                RelativePath, recursive: true, cancelToken: cancelToken);
            operation.AddErrors(contents.ErrorMessages);

            // Putting the directory itself first means it is created at the target even when it is
            // empty. It is marked as available wherever Availability lists source directories.
            FileSystemEntry ownEntry = new DirectoryEntry(RelativePath, Availability.GetSourceDirectories()
                .Select(current => current.Directory)
                .ToArray());
            FileSystemEntry[] entries = new[] { ownEntry }.Concat(contents.Entries).ToArray();
            return directoryBundle.GetDirectoryCopyCommand(entries, targetDirectory.Directory);
        }
    }
}
