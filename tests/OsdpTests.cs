using VeldaNix.LibCs;
using VeldaNix.SmartReader.OSDP;
using Xunit;

namespace VeldaNix.Tests
{
    public class OsdpTests
    {
        [Fact]
        public void Crc16MatchesTheFrameVector()
        {
            byte[] data = BinConvert.HexToBytes("537F0D00046E0080250000");
            Assert.Equal((ushort)0x386E, CRC16.Calc(data, data.Length));
        }

        [Fact]
        public void FrameSerializesAndDeserializes()
        {
            OSDPFrame frame = OSDPFrame.Create(0x7F, 1, OSDP.MFG, new byte[] { 0xF5, 0x65, 0x3F, 0x0E, 0x00, 0x00 });
            byte[] wire = frame.Serialize();
            OSDPFrame back = OSDPFrame.Deserialize(wire);
            Assert.Equal(OSDP.MFG, back.Code);
            Assert.Equal((byte)0x0E, back.MfgCode);
            wire[wire.Length - 1] ^= 0xFF;
            Assert.Null(OSDPFrame.Deserialize(wire));
        }
    }
}
