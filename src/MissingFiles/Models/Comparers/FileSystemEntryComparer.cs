/*
 * Orders and equates file-system entries for sorting and grouping. Null sorts before any entry,
 * directory entries sort before file entries, and entries of the same kind are ordered by their
 * Name. Equals treats two entries as equal exactly when Compare returns zero.
 */
using System;
using System.Collections.Generic;

namespace MissingFiles.Models.Comparers {
    public sealed class FileSystemEntryComparer : IEqualityComparer<FileSystemEntry>, IComparer<FileSystemEntry> {
        private const int XComesFirst = -1;
        private const int XAndYAreEqual = 0;
        private const int YComesFirst = 1;

        private static readonly Type _directoryType = typeof(DirectoryEntry);

        public bool Equals(FileSystemEntry x, FileSystemEntry y) {
            int compareResult = Compare(x, y);
            return (compareResult == XAndYAreEqual);
        }
        public int GetHashCode(FileSystemEntry obj) {
            if ((obj == null) || (obj.RelativePath == null)) { return 0; }
            int result = obj.RelativePath.GetHashCode();
            return result;
        }

        /// <summary>
        /// Reference-equal entries, including two nulls, are equal. The kind decides before the
        /// name, so a DirectoryEntry named "z" sorts before a FileEntry named "a".
        /// </summary>
        public int Compare(FileSystemEntry x, FileSystemEntry y) {
            if (x == y) { return XAndYAreEqual; }

            if (x == null) { return XComesFirst; }
            if (y == null) { return YComesFirst; }

            int compareResult = CompareByType(x, y);
            if (compareResult != XAndYAreEqual) { return compareResult; }

            compareResult = CompareByName(x, y);
            return compareResult;
        }
        /// <summary>
        /// A type counts as a directory when DirectoryEntry is assignable to it. The result is
        /// non-zero only when exactly one of the two entries is a directory.
        /// </summary>
        private static int CompareByType(FileSystemEntry x, FileSystemEntry y) {
            Type xType = x.GetType();
            Type yType = y.GetType();
            if (xType.IsAssignableFrom(_directoryType) && !yType.IsAssignableFrom(_directoryType)) {
                return XComesFirst;
            } else if (!xType.IsAssignableFrom(_directoryType) && yType.IsAssignableFrom(_directoryType)) {
                return YComesFirst;
            }
            return XAndYAreEqual;
        }
        /// <summary>
        /// Names that are equal by ordinal string equality return zero at once; otherwise
        /// string.CompareTo gives a culture-sensitive order.
        /// </summary>
        private static int CompareByName(FileSystemEntry x, FileSystemEntry y) {
            if (x.Name == y.Name) { return XAndYAreEqual; }
            if (x.Name == null) { return XComesFirst; }
            if (y.Name == null) { return YComesFirst; }
            return x.Name.CompareTo(y.Name);
        }
    }
}
