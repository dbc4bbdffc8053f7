/*
 * Runtime model of one configured directory. It resolves relative paths against its root and lists
 * entries below a relative path, either one level or recursively. Each listed entry gets a path
 * relative to the root and is marked as available only in this directory, ready to be merged with
 * other directories' listings.
 */
using System.IO;
using System.Linq;

using MissingFiles.Configuration;
using MissingFiles.Extensions;

namespace MissingFiles.Models {
    public sealed class Directory {

        private readonly string _name;
        private readonly string _path;

        public Directory(string name, string path) {
            _name = name;
            _path = path;
        }

        public string Name {
            get { return _name; }
        }

        public string Path {
            get { return _path; }
        }

        public static Directory FromConfiguration(DirectoryConfiguration configuration) {
            return new Directory(configuration.Name, configuration.Path);
        }

        public string GetFullPath(string relativePath) {
            return System.IO.Path.Combine(_path, relativePath);
        }

        /// <summary>
        /// A missing root is an error, while a missing subdirectory just yields an empty array.
        /// Paths in the result are relative to the root, not to relativePath.
        /// </summary>
        public FileSystemEntry[] GetDirectoryContents(string relativePath, bool recursive) {
            DirectoryInfo rootDirectory = new DirectoryInfo(_path);
            // Checked before the subdirectory, so an unreachable root is not mistaken for an empty
            // folder.
            if (!rootDirectory.Exists) {
                throw new DirectoryNotFoundException("The directory does not exist.");
            }
            DirectoryInfo directory = new DirectoryInfo(GetFullPath(relativePath));
            if (!directory.Exists) { return new FileSystemEntry[0]; }

            // Root C:\data and entry C:\data\a\b.txt give "\a\b.txt" after the substring, and
            // AsPath turns that into "a\b.txt".
            int rootPathLength = rootDirectory.FullName.Length;
            // One array is shared by every entry from this listing, since they are all found in
            // this directory only.
            Directory[] availableInDirectories = new[] { this };
            SearchOption searchOption = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            FileSystemEntry[] result = directory.EnumerateFileSystemInfos("*", searchOption)
                .Select(current => CreateEntry(
                    current, current.FullName.Substring(rootPathLength).AsPath(), availableInDirectories))
                .ToArray();
            return result;
        }

        /// <summary>
        /// Picks a directory entry or a file entry from the runtime type of the info object.
        /// </summary>
        private static FileSystemEntry CreateEntry(
            FileSystemInfo info, string relativePath, Directory[] availableInDirectories)
        {
            if (info is DirectoryInfo) {
                return new DirectoryEntry(relativePath, availableInDirectories);
            }
            return new FileEntry(relativePath, availableInDirectories);
        }
    }
}
