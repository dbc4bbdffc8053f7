/*
 * Represents something found at a relative path, either a directory or a file, together with the
 * directories that contain it.
 */
using System.IO;

namespace MissingFiles.Models {
    public abstract class FileSystemEntry {
        private readonly string _relativePath;
        private readonly Directory[] _availableInDirectories;

        /// <summary>
        /// The constructor is internal, so subclasses can only be declared in this assembly.
        /// </summary>
        internal FileSystemEntry(string relativePath, Directory[] availableInDirectories) {
            _relativePath = relativePath;
            _availableInDirectories = availableInDirectories;
        }

        public string RelativePath {
            get { return _relativePath; }
        }

        public Directory[] AvailableInDirectories {
            get { return _availableInDirectories; }
        }

        /// <summary>
        /// Returns the last segment of the relative path; for example, "docs/a.txt" gives "a.txt".
        /// </summary>
        public string Name {
            get { return Path.GetFileName(_relativePath); }
        }
    }

    public sealed class DirectoryEntry : FileSystemEntry {
        public DirectoryEntry(string relativePath, Directory[] availableInDirectories)
            : base(relativePath, availableInDirectories) { }
    }

    public sealed class FileEntry : FileSystemEntry {
        public FileEntry(string relativePath, Directory[] availableInDirectories)
            : base(relativePath, availableInDirectories) { }
    }
}
