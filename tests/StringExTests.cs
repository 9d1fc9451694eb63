/*
 * Checks that each replace extension swaps just one match and returns the input unchanged when the
 * search text is absent.
 */
using Common;
using Xunit;

namespace Tests
{
    public class StringExTests
    {
        [Fact]
        public void ReplaceFirstOccurance_ReplacesOnlyTheFirst()
        {
            // "bc" occurs at index 1 and index 4 of "abcabc"; only the match at index 1 changes.
            Assert.Equal("aXabc", "abcabc".ReplaceFirstOccurance("bc", "X"));
            Assert.Equal("abcabc", "abcabc".ReplaceFirstOccurance("zz", "X"));
        }

        [Fact]
        public void ReplaceLastOccurance_ReplacesOnlyTheLast()
        {
            Assert.Equal("abcaX", "abcabc".ReplaceLastOccurance("bc", "X"));
            Assert.Equal("abcabc", "abcabc".ReplaceLastOccurance("zz", "X"));
        }
    }
}
