using System;

namespace VeldaNix.SmartReader.Config
{
    /// <summary>
    /// A one-byte Tag, one-byte Length, Value record: the unit of a reader's configuration content
    /// (ConfigData) and of the responses an NFC reader leaves in the NTAG I2C's SRAM. A null Value
    /// is an erase record (the register goes back to its default); it is coded with Length 0.
    /// </summary>
    public class TLV
    {
        public byte Tag { get; private set; }
        public byte[] Value { get; private set; }
        public int Length { get { return Value == null ? 0 : Value.Length; } }

        public TLV(byte tag, byte[] value)
        {
            if (value != null && value.Length > 255)
                throw new ArgumentException("A TLV value holds at most 255 bytes");
            Tag = tag;
            Value = value;
        }

        /// <summary>
        /// The record at the start of buffer; bytes after it are ignored. Null when the buffer is
        /// shorter than its header or than the length it states.
        /// </summary>
        public static TLV Deserialize(byte[] buffer)
        {
            int offset = 0;
            return Deserialize(buffer, ref offset);
        }

        internal static TLV Deserialize(byte[] buffer, ref int offset)
        {
            if (buffer == null || offset + 2 > buffer.Length || offset + 2 + buffer[offset + 1] > buffer.Length)
                return null;
            byte tag = buffer[offset];
            int length = buffer[offset + 1];
            byte[] value = null;
            if (length > 0)
            {
                value = new byte[length];
                Array.Copy(buffer, offset + 2, value, 0, length);
            }
            offset += 2 + length;
            return new TLV(tag, value);
        }

        public byte[] Serialize()
        {
            byte[] result = new byte[2 + Length];
            result[0] = Tag;
            result[1] = (byte)Length;
            if (Value != null)
                Array.Copy(Value, 0, result, 2, Length);
            return result;
        }
    }
}
