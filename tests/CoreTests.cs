/*
 * xUnit tests that parse Intel HEX text from in-memory ASCII streams and compare files written to
 * a temporary folder. The parsing tests check where record addresses land and which malformed
 * records are rejected. The comparison tests check that equality depends on addresses and bytes,
 * not on record order.
 */
using System;
using System.IO;
using System.Text;
using Xunit;
using Zalretec.IntelHexInterpreter;

namespace Zalretec.IntelHexInterpreter.Tests
{
    public class CoreTests
    {
        private static HexFile Interpret(string text)
        {
            return Core.InterpretHexFile(new MemoryStream(Encoding.ASCII.GetBytes(text)));
        }

        [Fact]
        public void InterpretHexFileAppliesExtendedLinearAddressAndStopsAtEndOfFile()
        {
            // The type 04 record sets the upper 16 bits to 0x0800, so offset 0x0030 maps to
            // 0x08000030. The type 05 record adds no entry, and the data record after the
            // end-of-file record is not stored, which leaves two entries.
            HexFile hexFile = Interpret(":020000040800F2\n:0300300002337A1E\n:0400000508000030BF\n:0200330010209B\n:00000001FF\n:01004000556A\n");

            Assert.Equal(2, hexFile.LinesDictionary.Count);
            Assert.Equal(new byte[] { 0x02, 0x33, 0x7A }, hexFile.LinesDictionary[0x08000030].Data);
            Assert.Equal(new byte[] { 0x10, 0x20 }, hexFile.LinesDictionary[0x08000033].Data);

            HexFile second = Interpret(":01004000556A\n:00000001FF\n");
            Assert.Equal(new byte[] { 0x55 }, second.LinesDictionary[0x40].Data);

            // The type 02 segment value 0x1000 is shifted left four bits, giving base 0x10000, so
            // offset 0x0030 lands at 0x00010030.
            HexFile segmented = Interpret(":020000021000EC\n:0300300002337A1E\n:00000001FF\n");
            Assert.Equal(new byte[] { 0x02, 0x33, 0x7A }, segmented.LinesDictionary[0x00010030].Data);
        }

        [Fact]
        public void InterpretHexFileRejectsMissingColonAndBadChecksum()
        {
            Assert.Throws<FormatException>(() => Interpret("0300300002337A1E\n:00000001FF\n"));
            // This is the valid data record from above with its final checksum byte raised by one.
            Assert.Throws<FormatException>(() => Interpret(":0300300002337A1F\n:00000001FF\n"));
        }

        [Fact]
        public void CompareFilesComparesDataRecordsByAddress()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "a.hex");
            string reordered = Path.Combine(folder, "b.hex");
            string changed = Path.Combine(folder, "c.hex");
            string extra = Path.Combine(folder, "d.hex");
            File.WriteAllText(file, ":0300300002337A1E\n:0200330010209B\n:00000001FF\n");
            File.WriteAllText(reordered, ":0200330010209B\n:0300300002337A1E\n:00000001FF\n");
            File.WriteAllText(changed, ":0300300002337B1D\n:0200330010209B\n:00000001FF\n");
            File.WriteAllText(extra, ":0300300002337A1E\n:0200330010209B\n:01004000556A\n:00000001FF\n");

            Assert.True(Core.CompareFiles(file, reordered));
            Assert.False(Core.CompareFiles(file, changed));
            Assert.False(Core.CompareFiles(file, extra));
            Assert.False(Core.CompareFiles(extra, file));
            Directory.Delete(folder, true);
        }
    }
}
