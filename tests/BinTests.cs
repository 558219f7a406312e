/*
 * Checks the library's byte and hex helpers by their results: hex formatting and parsing, number
 * parsing, slice copying, content equality and bit fields placed by a mask. Each test builds its
 * inputs inline and compares them with literal arrays, so the tests share no state.
 */
using VeldaNix.LibCs;
using Xunit;

namespace VeldaNix.Tests
{
    public class BinTests
    {
        [Fact]
        public void HexConversions()
        {
            Assert.Equal("00AB10", new byte[] { 0x00, 0xAB, 0x10 }.ToHex());
            Assert.Equal("", BinConvert.ToHex((byte[])null));
            Assert.Equal("0000001F", 31u.ToHex());
            Assert.Equal(new byte[] { 0x53, 0x7F }, BinConvert.HexToBytes("537f"));
            // An odd digit count and a non-hex character both make HexToBytes throw, while
            // ParseHex returns null for the same bad text.
            Assert.Throws<System.FormatException>(() => BinConvert.HexToBytes("537"));
            Assert.Throws<System.FormatException>(() => BinConvert.HexToBytes("zz"));
            Assert.Null(BinConvert.ParseHex("zz"));
            Assert.Null(BinConvert.HexToBytes(""));
            Assert.Equal(0x1A, BinConvert.ParseInt("0x1A"));
            Assert.Equal(26, BinConvert.ParseInt("26"));
            // The decimal text is written big-endian in the fewest bytes: 256 is 0x0100.
            Assert.Equal(new byte[] { 0x01, 0x00 }, BinConvert.DecimalASCII_to_BYTEArray("256"));
        }

        [Fact]
        public void CopyWithZeroLengthCopiesToTheEnd()
        {
            var src = new byte[] { 1, 2, 3, 4 };
            // A length of 0 means to the end, so from index 2 of four bytes the copy is {3, 4}.
            Assert.Equal(new byte[] { 3, 4 }, BinUtils.Copy(src, 2, 0));
            Assert.Equal(new byte[] { 2, 3 }, BinUtils.Copy(src, 1, 2));
        }

        [Fact]
        public void EqualsComparesContents()
        {
            Assert.True(BinUtils.Equals(new byte[] { 1, 2 }, new byte[] { 1, 2 }));
            Assert.False(BinUtils.Equals(new byte[] { 1, 2 }, new byte[] { 1, 3 }));
            Assert.False(BinUtils.Equals(new byte[] { 1 }, null));
            Assert.True(BinUtils.Equals(null, null));
        }

        [Fact]
        public void BitFieldsFollowTheBitmap()
        {
            var bitmap = new byte[] { 0x03, 0xF8 };
            // The mask 0x03F8 is 0000 0011 1111 1000: seven set bits in a row, the lowest at bit 3
            // counting from the right, which the next asserts also use.
            Assert.Equal(7, BinUtils.CountConsecutiveOnes(bitmap));
            Assert.Equal(3, BinUtils.GetOnePositionRight(bitmap));
            byte[] reg = BinUtils.ReplaceFromRight(new byte[] { 0xFF, 0xFF }, new byte[] { 0x00 }, 3, 7);
            // Writing 0 into the seven bits from bit 3 of 0xFFFF clears 0x03F8 and leaves 0xFC07.
            Assert.Equal(new byte[] { 0xFC, 0x07 }, reg);
            // Bits 3..9 of 0x0028 (binary 101000) shifted down give binary 101, which is 5.
            Assert.Equal(new byte[] { 0x05 }, BinUtils.ExtractBitsRight(new byte[] { 0x00, 0x28 }, 3, 7));
            // Short input is padded on the left with zeros; long input keeps its rightmost bytes.
            Assert.Equal(new byte[] { 0x00, 0x12 }, BinUtils.EnsureSize(new byte[] { 0x12 }, 2, 4));
            Assert.Equal(new byte[] { 0x34 }, BinUtils.EnsureSize(new byte[] { 0x12, 0x34 }, 1, 1));
        }
    }
}
