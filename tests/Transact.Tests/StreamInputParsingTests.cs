using System.Collections.Generic;
using System.Text;
using VideoOS.Transact.StreamInput;
using Xunit;

namespace Transact.Tests
{
    /// <summary>010: the byte stream cut into lines by the escape filters, and the start and stop masks.</summary>
    public class StreamInputParsingTests
    {
        private static string[] Lines(TransactFilter filter, string data)
        {
            List<string> lines = new List<string>();
            foreach (List<byte> line in filter.FilterData(Encoding.ASCII.GetBytes(data)))
                lines.Add(Encoding.ASCII.GetString(line.ToArray()));
            return lines.ToArray();
        }

        [Fact]
        public void EscapeFiltersCutLinesSubstituteAndKeepAPartialLineForTheNextRead()
        {
            // CR LF ends a line (dropped); ESC @ (printer reset) becomes "#"; a TAB becomes a blank.
            TransactFilter filter = new TransactFilter("0D,0A;;1!1B,40;23;0");

            Assert.Equal(new[] { "MILK\t1.00" .Replace('\t', ' '), "#BREAD" }, Lines(filter, "MILK\t1.00\r\n\x1b@BREAD\r\nTOT"));
            // The filter split across two reads still matches, and the tail of the first read is kept.
            Assert.Equal(new string[0], Lines(filter, "AL 2.00\r"));
            Assert.Equal(new[] { "TOTAL 2.00" }, Lines(filter, "\n"));
        }

        [Fact]
        public void RegularExpressionMasksAndNoMask()
        {
            TransactParser parser = new TransactParser("^START\\d+$", "", Encoding.ASCII.CodePage, MaskPatternMethod.RegularExpression);

            Assert.True(parser.IsStartTransaction("START42"));
            Assert.False(parser.IsStartTransaction("START4X"));
            Assert.False(parser.HasStopMask);
            Assert.False(parser.IsEndTransaction("anything"));
            // A null mask is no mask either.
            Assert.False(new TransactParser(null, null, Encoding.ASCII.CodePage, MaskPatternMethod.RegularExpression).IsEndTransaction("anything"));
            Assert.Equal("AB", parser.ByteListToString(new List<byte> { 0x41, 0x42 }));
        }
    }
}
