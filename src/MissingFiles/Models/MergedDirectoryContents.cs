/*
 * Result of merging several directories' listings. It pairs the entries with error messages
 * collected along the way and hands both arrays back as given, without copying them.
 */
namespace MissingFiles.Models {
    public sealed class MergedDirectoryContents {

        private readonly FileSystemEntry[] _entries;
        private readonly string[] _errorMessages;

        public MergedDirectoryContents(FileSystemEntry[] entries, string[] errorMessages) {
            _entries = entries;
            _errorMessages = errorMessages;
        }

        public FileSystemEntry[] Entries {
            get { return _entries; }
        }

        public string[] ErrorMessages {
            get { return _errorMessages; }
        }
    }
}
