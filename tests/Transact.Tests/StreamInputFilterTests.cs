/*
 * Checks the escape filters of the stream input. A PreFilterList built from a filter string holds
 * its filters longest first and writes them back in that order. A PreFilter tells a prefix of its
 * bytes from a full match, and FindFirstMatch finds the earliest position at which any filter
 * matches. The last test checks how wildcard masks become regular expressions.
 */
using System.Collections.Generic;
using VideoOS.Transact.StreamInput;
using Xunit;

namespace Transact.Tests
{
    /// <summary>012: escape filters, their list and the wildcard masks.</summary>
    public class StreamInputFilterTests
    {
        [Fact]
        public void FilterListParsesSortsLongestFirstAndWritesBack()
        {
            // Three parts separated by '!', but only two filters are expected: the part with XX is
            // left out.
            PreFilterList list = new PreFilterList("0D;0A;1!1B,40;;0!XX;;0");

            Assert.Equal(2, list.Count);
            Assert.Equal(new byte[] { 0x1B, 0x40 }, list[0].Filter);
            Assert.False(list[0].HasSubstitution);
            Assert.True(list[1].IsNewLine);
            Assert.Equal(new byte[] { 0x0A }, list[1].Substitution);
            Assert.Equal(2, list.MaxLength);
            // Written back in sorted order, without the part that was left out.
            Assert.Equal("1B,40;;0!0D;0A;1", list.ToString());
        }

        [Fact]
        public void FilterTellsPrefixFromExactMatch()
        {
            PreFilter filter = new PreFilter("1B,40;;0");

            Assert.Equal(FilterMatchType.MatchPrefix, filter.FindMatchType(new List<byte> { 0x1B }));
            Assert.Equal(FilterMatchType.MatchExact, filter.FindMatchType(new List<byte> { 0x1B, 0x40, 0x41 }));
            // A match must begin at the first byte; a filter starting later counts as no match.
            Assert.Equal(FilterMatchType.NoMatch, filter.FindMatchType(new List<byte> { 0x41, 0x1B }));
        }

        [Fact]
        public void FirstMatchIsTheEarliestPositionOfAnyFilter()
        {
            PreFilterList list = new PreFilterList("0D;;1!1B,40;;0");
            List<byte> data = new List<byte> { 0x41, 0x0D, 0x1B, 0x40 };

            int position, filter;
            Assert.True(list.FindFirstMatch(data, 0, out position, out filter));
            Assert.Equal(1, position);
            // The index is into the sorted list, where the one-byte filter comes second.
            Assert.Equal(1, filter);

            int index = list[filter].DoFilter(data, position);
            Assert.Equal(new List<byte> { 0x41, 0x1B, 0x40 }, data);
            // The matched byte is removed in place, and 1, the position it held, is returned.
            Assert.Equal(1, index);
        }

        [Fact]
        public void WildcardsBecomeRegularExpressions()
        {
            // As the asserts expect: ? becomes any character, # a digit and * any run, while
            // blanks and parentheses are escaped.
            Assert.Equal("A.\\d.*", WildCardRegEx.WildcardToRegex("A?#*"));
            Assert.Equal("TOTAL\\ \\(\\d\\)", WildCardRegEx.WildcardToRegex("TOTAL (#)"));
            // A lone * becomes a single dot.
            Assert.Equal(".", WildCardRegEx.Transact10StyleToRegEx("*"));
        }
    }
}
