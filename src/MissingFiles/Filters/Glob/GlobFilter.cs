/*
 * Matches names against a wildcard pattern by turning it into an anchored, case-insensitive
 * regular expression.
 */
using System.Text.RegularExpressions;

namespace MissingFiles.Filters.Glob {
    public sealed class GlobFilter {

        private readonly Regex _regex;
        private readonly bool _isFiltering;

        public GlobFilter(string pattern) {
            // Escaping first makes every other character literal. Only the escaped "*" and "?"
            // become ".*" and ".", so "*.txt" turns into "^.*\.txt\z".
            string regexPattern = Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".");
            _regex = new Regex("^" + regexPattern + @"\z",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline);
            // False for an empty pattern or one made only of asterisks, because such a pattern
            // matches every name.
            _isFiltering = (pattern.Trim('*').Length > 0);
        }

        public bool IsFiltering {
            get { return _isFiltering; }
        }

        public bool Passes(string name) {
            return _regex.IsMatch(name);
        }
    }
}
