/*
 * Checks the search-word helpers of Filter. ParseSearchWords splits on any whitespace and gives
 * null for null or blank input. Normalize joins the words with single spaces, or sets null when
 * none are left. ValidateSearchWords allows up to 1000 characters.
 */
using System;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.DataContracts;
using Xunit;

namespace Common.Tests
{
    public class FilterTests
    {
        [Fact]
        public void SearchWordsAreSplitOnWhitespace()
        {
            // Tabs and line breaks separate words just as spaces do, and empty pieces are dropped.
            Assert.Equal(new[] { "weekly", "team", "plan" }, Filter.ParseSearchWords(" weekly\tteam  \r\n plan "));
            Assert.Null(Filter.ParseSearchWords(null));
            Assert.Null(Filter.ParseSearchWords(" \t "));
        }

        [Fact]
        public void NormalizedSearchWordsAreJoinedOrNull()
        {
            var filter = new TaskFilter(true) { SearchWords = "  weekly   plan " };
            filter.Normalize();
            Assert.Equal("weekly plan", filter.SearchWords);
            filter.SearchWords = "   ";
            filter.Normalize();
            // Input of only spaces normalizes to null, not to an empty string.
            Assert.Null(filter.SearchWords);
        }

        [Fact]
        public void OverlongSearchWordsAreRejected()
        {
            Filter.ValidateSearchWords(null);
            // 1000 characters is the largest accepted length; 1001 throws.
            Filter.ValidateSearchWords(new string('a', 1000));
            var e = Assert.Throws<ArgumentException>(() => Filter.ValidateSearchWords(new string('a', 1001)));
            Assert.Contains("The words for search", e.Message);
        }
    }
}
