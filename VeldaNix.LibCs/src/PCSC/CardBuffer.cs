/*
 * Wraps a byte array, built from hex text or from bytes. Its accessors return single bytes, copied
 * ranges, or the bytes widened one by one to chars.
 */
using System;
using VeldaNix.LibCs;

namespace VeldaNix.PCSC
{
    /// <summary>
    /// Bytes exchanged with a reader.
    /// </summary>
    public class CardBuffer
    {
        private byte[] bytes;

        public CardBuffer(string hex)
        {
            // When BinConvert.HexToBytes returns null, the buffer is empty.
            bytes = BinConvert.HexToBytes(hex) ?? new byte[0];
        }

        public CardBuffer(byte[] bytes)
        {
            // The array is kept, not copied, so the caller's later changes show through.
            // GetBytes() returns a copy.
            this.bytes = bytes ?? new byte[0];
        }

        public int Length { get { return bytes.Length; } }

        public byte this[int i] { get { return bytes[i]; } }

        public byte GetByte(int i)
        {
            return bytes[i];
        }

        public byte[] GetBytes()
        {
            return (byte[])bytes.Clone();
        }

        public byte[] GetBytes(int offset, int length)
        {
            byte[] r = new byte[length];
            Array.Copy(bytes, offset, r, 0, length);
            return r;
        }

        /// <summary>The bytes from offset to the end, one char each.</summary>
        public char[] GetChars(int offset)
        {
            // offset must be between 0 and Length; offset == Length gives an empty array.
            char[] r = new char[bytes.Length - offset];
            for (int i = 0; i < r.Length; i++)
                r[i] = (char)bytes[offset + i];
            return r;
        }
    }
}
