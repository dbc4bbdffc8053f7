/*
 * Checks GlobFilter matching. '*' matches any run of characters, including an empty one, and '?'
 * matches exactly one character. The whole name must match, with case ignored, and characters such
 * as '.' and parentheses count literally. Patterns made only of asterisks, or empty, report
 * IsFiltering as false.
 */
using MissingFiles.Filters.Glob;
using Xunit;

namespace MissingFiles.Tests {
    public sealed class GlobFilterTests {

        [Fact]
        public void PatternMatchesWholeNameIgnoringCase() {
            GlobFilter contains = new GlobFilter("*ab*");
            Assert.True(contains.Passes("xABy"));
            Assert.True(contains.Passes("ab"));
            // The '-' splits "ab", so the two letters are not next to each other and the name
            // fails.
            Assert.False(contains.Passes("a-b"));
            Assert.True(contains.IsFiltering);

            GlobFilter single = new GlobFilter("a?c");
            Assert.True(single.Passes("abc"));
            Assert.False(single.Passes("ac"));
            Assert.False(single.Passes("abbc"));

            GlobFilter literal = new GlobFilter("*.t(x)t");
            Assert.True(literal.Passes("a.t(x)t"));
            Assert.False(literal.Passes("a-t(x)t"));
            Assert.False(literal.Passes("a.txt"));

            Assert.False(new GlobFilter("**").IsFiltering);
            Assert.False(new GlobFilter("").IsFiltering);
        }
    }
}
