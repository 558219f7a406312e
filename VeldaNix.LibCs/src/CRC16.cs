namespace VeldaNix.LibCs
{
    /// <summary>
    /// CRC-16 as OSDP uses it: polynomial 0x1021, initial value 0x1D0F, most significant bit
    /// first, no final XOR.
    /// </summary>
    public static class CRC16
    {
        public static ushort Calc(byte[] data, int length)
        {
            ushort crc = 0x1D0F;
            for (int i = 0; i < length; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
            }
            return crc;
        }
    }
}
