/*
 * Parses single reader lines with ScRdrFrame.ToTagEvent and checks the TagEvent: a well-formed
 * line gives a valid event with each field decoded, and malformed lines give an event marked not
 * valid.
 */
using VeldaNix.SmartReader.Data;
using VeldaNix.SmartReader.ScRdrLink;
using Xunit;

namespace VeldaNix.Tests
{
    public class ScRdrLinkTests
    {
        [Fact]
        public void ReaderLineBecomesTagEvent()
        {
            // 01 becomes Interface, 02 Protocol and C4 Rssi. The hex UID becomes bytes, IR sets
            // both insert and remove, 0102 becomes binary data and the quoted OK becomes text
            // details.
            TagEvent e = ScRdrFrame.ToTagEvent("$scrdr;01;02;3;C4;04A1B2C3D4E5F6;IR;0102;\"OK\"*5A");
            Assert.True(e.Valid);
            Assert.True(e.HasInterface && e.HasProtocol && e.HasRssi);
            Assert.Equal(1, e.Interface);
            Assert.Equal(2, e.Protocol);
            Assert.False(e.HasTemplate);
            Assert.Equal(0xC4, e.Rssi);
            Assert.Equal(new byte[] { 0x04, 0xA1, 0xB2, 0xC3, 0xD4, 0xE5, 0xF6 }, e.Uid);
            Assert.True(e.IsInsert && e.IsRemove);
            Assert.Equal(new byte[] { 1, 2 }, e.Data);
            Assert.False(e.DataIsText);
            Assert.True(e.DetailsIsText);
            Assert.Equal(new byte[] { 0x4F, 0x4B }, e.Details);
        }

        [Fact]
        public void MalformedLinesAreNotValid()
        {
            Assert.False(ScRdrFrame.ToTagEvent("$SCRDR;01;02*5A*").Valid);
            Assert.False(ScRdrFrame.ToTagEvent("$OTHER;01;02*5A").Valid);
        }
    }
}
