/*
 * File row of the explore grid. Its copy is one file copy wrapped in a directory-copy job with no
 * directories to create, so files and directories share the copy path in FileSystemEntryViewModel.
 */
using System.Collections.Generic;
using System.Threading;

using MissingFiles.Infrastructure;
using MissingFiles.IO;

namespace MissingFiles.ViewModels.Explore {
    internal sealed class FileEntryViewModel : FileSystemEntryViewModel {

        public FileEntryViewModel(DirectoryBundleExploreViewModel explore, string relativePath,
            IEnumerable<DirectoryTargetViewModel> availableInDirectories)
            : base(explore, relativePath, availableInDirectories) { }

        protected override ObservableDirectoryCopy CreateCopyCommand(BackgroundOperation operation,
            CancellationToken cancelToken, DirectoryTargetViewModel sourceDirectory, DirectoryTargetViewModel targetDirectory)
        {
            ObservableFileCopy fileCopy = Explore.DirectoryBundle.GetFileCopyCommand(
                RelativePath, sourceDirectory.Directory, targetDirectory.Directory);
            return new ObservableDirectoryCopy(new string[0], new[] { fileCopy });
        }
    }
}
