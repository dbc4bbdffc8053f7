/*
 * Groups named directories and merges their listings of one relative path into a single sorted
 * view, in which each entry records every directory that holds it. GetMergedDirectoryContents
 * lists all directories in parallel, collects access errors, and combines entries that match under
 * FileSystemEntryComparer. GetDirectoryCopyCommand uses those availability lists to plan copying
 * whatever a target directory lacks. FromConfiguration builds a bundle from settings and skips
 * incomplete directory settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using MissingFiles.Collections;
using MissingFiles.Configuration;
using MissingFiles.Extensions;
using MissingFiles.IO;
using MissingFiles.Models.Comparers;

namespace MissingFiles.Models {
    public sealed class DirectoryBundle {

        private readonly string _name;
        private readonly Directory[] _directories;

        public DirectoryBundle(string name, IEnumerable<Directory> directories) {
            _name = name;
            // The sequence is copied to an array once, so later changes to the source enumerable
            // don't affect the bundle.
            _directories = directories.ToArray();
        }

        public string Name {
            get { return _name; }
        }

        public Directory[] Directories {
            get { return _directories; }
        }

        public static DirectoryBundle FromConfiguration(
            DirectoryBundleConfiguration configuration)
        {
            // Settings that are null or lack a Name or Path are dropped. When the configuration
            // has no directory list at all, the bundle gets an empty array.
            IEnumerable<Directory> directories = configuration.Directories?
                .Where(current => (current != null) && (current.Name != null) && (current.Path != null))
                .Select(current => Directory.FromConfiguration(current));
            if (directories == null) { directories = new Directory[0]; }
            DirectoryBundle result = new DirectoryBundle(
                configuration.Name, directories);
            return result;
        }
        public MergedDirectoryContents GetMergedDirectoryContents(
            string relativePath, bool recursive, CancellationToken? cancelToken = null)
        {
            ThreadSafeList<string> errorMessages = new ThreadSafeList<string>();
            // One task is started per non-null directory. The tasks share errorMessages, which is
            // why it is a thread-safe list, and a task that fails or is cancelled yields null
            // instead of throwing.
            Task<FileSystemEntry[]>[] loaderTasks = _directories
                .Where(current => current != null)
                .Select(current => Task.Factory.StartNew(() => ListDirectoryContents(
                    current, relativePath, recursive, errorMessages)))
                .ToArray();
            cancelToken.ThrowIfCancellationRequested();

            // With a token, waiting stops early with OperationCanceledException once it is
            // cancelled; the listing tasks themselves are not passed the token.
            WaitAllTasks(loaderTasks, cancelToken);

            cancelToken.ThrowIfCancellationRequested();

            FileSystemEntryComparer comparer = new FileSystemEntryComparer();
            // Null results are skipped and the rest are flattened and grouped by kind and name.
            // Each group collapses into one entry, ordered directories first and then by name. For
            // example, a.txt found in directories A and C becomes one FileEntry available in A and
            // C.
            FileSystemEntry[] allEntries =
                loaderTasks
                    .Where(currentTask => (currentTask.Result != null))
                    .Select(currentTask => currentTask.Result)
                    .SelectMany(current => current)
                    .GroupBy(current => current, comparer)
                    .Select(current => CreateMergedFileSystemEntry(current.Key, current))
                    .OrderBy(current => current, comparer)
                    .ToArray();

            string[] errorMessagesArray = errorMessages.ToArray();
            MergedDirectoryContents result = new MergedDirectoryContents(
                allEntries, errorMessagesArray);
            return result;
        }
        public ObservableFileCopy GetFileCopyCommand(
            string relativeFilePath, Directory sourceDirectory, Directory targetDirectory)
        {
            string sourceFilePath = Path.Combine(sourceDirectory.Path, relativeFilePath);
            string targetFilePath = Path.Combine(targetDirectory.Path, relativeFilePath);
            ObservableFileCopy copyCommand = new ObservableFileCopy(
                sourceFilePath, targetFilePath);
            return copyCommand;
        }
        public ObservableDirectoryCopy GetDirectoryCopyCommand(
            FileSystemEntry[] entries, Directory targetDirectory)
        {
            // Both sequences are deferred queries, evaluated each time they are enumerated.
            // Directories to create are the directory entries absent from the target, mapped to
            // full paths inside it.
            IEnumerable<string> directoriesToCreate =
                entries
                    .Where(current => (current != null) && (current is DirectoryEntry) &&
                        !current.AvailableInDirectories.Contains(targetDirectory))
                    .Select(current => targetDirectory.GetFullPath(current.RelativePath));

            // Each file absent from the target is copied from the first directory that lists it; a
            // file with no known source is skipped.
            IEnumerable<ObservableFileCopy> copiesToRun =
                entries
                    .Where(current => (current != null) && (current is FileEntry) &&
                        !current.AvailableInDirectories.Contains(targetDirectory))
                    // map to pair: entry and one of its sources
                    .Select(current =>
                        new { current = current, sourceDirectory = current.AvailableInDirectories.FirstOrDefault() })
                    .Where(e => (e.sourceDirectory != null))
                    .Select(e => GetFileCopyCommand(e.current.RelativePath, e.sourceDirectory, targetDirectory));

            ObservableDirectoryCopy result = new ObservableDirectoryCopy(
                directoriesToCreate, copiesToRun);
            return result;
        }

        private FileSystemEntry[] ListDirectoryContents(Directory directory, string relativePath,
            bool recursive, ThreadSafeList<string> errorMessages)
        {
            try {
                FileSystemEntry[] directoryContents = directory.GetDirectoryContents(relativePath, recursive);
                return directoryContents;
            } catch (OperationCanceledException) {
                return null;
            } catch (Exception ex) {
                string errorMessage = string.Format(
                    "Could not access path '{0}': {1}", directory.Path, ex.Message);
                errorMessages.Add(errorMessage);
                return null;
            }
        }

        private static void WaitAllTasks(Task[] loaderTasks, CancellationToken? cancelToken)
        {
            if (cancelToken != null) {
                Task.WaitAll(loaderTasks, cancelToken.Value);
            } else {
                Task.WaitAll(loaderTasks);
            }
        }
        private static FileSystemEntry CreateMergedFileSystemEntry(
            FileSystemEntry key, IEnumerable<FileSystemEntry> allOccurences)
        {
            string relativePath = key.RelativePath;
            // The group key is the first entry of its group, so the merged entry takes its
            // relative path and kind from it. The availability lists of all occurrences are joined
            // without duplicates.
            Directory[] containingDirectories = allOccurences
                .SelectMany(current => current.AvailableInDirectories)
                .Distinct()
                .ToArray();
            if (key is DirectoryEntry) {
                return new DirectoryEntry(relativePath, containingDirectories);
            } else {
                return new FileEntry(relativePath, containingDirectories);
            }
        }
    }
}
