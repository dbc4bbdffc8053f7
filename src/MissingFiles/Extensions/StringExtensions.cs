/*
 * Normalizes a relative path string by dropping leading and trailing separators.
 */
using System.IO;

namespace MissingFiles.Extensions {
    public static class StringExtensions {

        public static string AsPath(this string path) {
            if (path == null) { return string.Empty; }
            // Both separator kinds are trimmed at both ends, so "\a\b\" becomes "a\b". A null
            // input yields an empty string.
            return path.Trim(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
    }
}
