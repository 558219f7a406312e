using System;

namespace VeldaNix.LibCs
{
    /// <summary>
    /// Helpers on byte arrays. Bit positions count from the right (the least significant bit of
    /// the last byte is bit 0) unless said otherwise.
    /// </summary>
    public static class BinUtils
    {
        /// <summary>
        /// A copy of length bytes from offset; a length of 0 copies to the end.
        /// </summary>
        public static byte[] Copy(byte[] src, int offset, int length)
        {
            if (length == 0)
                length = src.Length - offset;
            byte[] result = new byte[length];
            Array.Copy(src, offset, result, 0, length);
            return result;
        }

        /// <summary>
        /// True when both arrays hold the same bytes (two nulls are equal).
        /// </summary>
        public static bool Equals(byte[] a, byte[] b)
        {
            if (a == null || b == null)
                return a == b;
            return a.Length == b.Length && Equals(a, 0, b, 0, a.Length);
        }

        public static bool Equals(byte[] a, int offsetA, byte[] b, int offsetB, int length)
        {
            for (int i = 0; i < length; i++)
                if (a[offsetA + i] != b[offsetB + i])
                    return false;
            return true;
        }

        /// <summary>
        /// Fits a big-endian value into [minSize, maxSize] bytes: zeros are added on the left up
        /// to minSize, and only the right-most maxSize bytes are kept. null gives minSize zeros.
        /// </summary>
        public static byte[] EnsureSize(byte[] value, int minSize, int maxSize)
        {
            if (value == null)
                value = new byte[0];
            int size = value.Length;
            if (size < minSize)
                size = minSize;
            if (maxSize > 0 && size > maxSize)
                size = maxSize;
            byte[] result = new byte[size];
            int n = Math.Min(size, value.Length);
            Array.Copy(value, value.Length - n, result, size - n, n);
            return result;
        }

        public static byte[] UInt32ToBytes(uint value)
        {
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        private static bool BitRight(byte[] v, int pos)
        {
            int index = v.Length - 1 - pos / 8;
            return index >= 0 && (v[index] & (1 << (pos % 8))) != 0;
        }

        private static void SetBitRight(byte[] v, int pos, bool set)
        {
            int index = v.Length - 1 - pos / 8;
            if (index < 0)
                return;
            if (set)
                v[index] |= (byte)(1 << (pos % 8));
            else
                v[index] &= (byte)~(1 << (pos % 8));
        }

        /// <summary>
        /// Position from the right of the lowest set bit (0 when none is set, or no bitmap).
        /// </summary>
        public static int GetOnePositionRight(byte[] bitmap)
        {
            if (bitmap == null)
                return 0;
            for (int pos = 0; pos < 8 * bitmap.Length; pos++)
                if (BitRight(bitmap, pos))
                    return pos;
            return 0;
        }

        /// <summary>
        /// Width of the run of ones that starts at the lowest set bit (0 without a bitmap).
        /// </summary>
        public static int CountConsecutiveOnes(byte[] bitmap)
        {
            if (bitmap == null)
                return 0;
            int pos = GetOnePositionRight(bitmap);
            int count = 0;
            while (pos + count < 8 * bitmap.Length && BitRight(bitmap, pos + count))
                count++;
            return count;
        }

        /// <summary>
        /// A copy of dst where bits [bitPos .. bitPos + bitLength - 1] hold the low bitLength bits
        /// of src.
        /// </summary>
        public static byte[] ReplaceFromRight(byte[] dst, byte[] src, int bitPos, int bitLength)
        {
            byte[] result = (byte[])dst.Clone();
            for (int i = 0; i < bitLength; i++)
                SetBitRight(result, bitPos + i, BitRight(src, i));
            return result;
        }

        /// <summary>
        /// Bits [bitPos .. bitPos + bitLength - 1] of value, right-aligned in the fewest bytes.
        /// </summary>
        public static byte[] ExtractBitsRight(byte[] value, int bitPos, int bitLength)
        {
            byte[] result = new byte[(bitLength + 7) / 8];
            for (int i = 0; i < bitLength; i++)
                SetBitRight(result, i, BitRight(value, bitPos + i));
            return result;
        }

        /// <summary>
        /// Bit bitIndex of value counted from the left (bit 0 is the most significant bit of the
        /// first byte).
        /// </summary>
        public static bool GetBitAt(byte[] value, int bitIndex)
        {
            int index = bitIndex / 8;
            return index < value.Length && (value[index] & (0x80 >> (bitIndex % 8))) != 0;
        }

        /// <summary>
        /// The AND of a and b; alignRight lines up their last bytes, else their first bytes. The
        /// result has the length of b.
        /// </summary>
        public static byte[] AND(byte[] a, byte[] b, bool alignRight)
        {
            if (a == null)
                a = new byte[0];
            byte[] result = new byte[b.Length];
            for (int i = 0; i < b.Length; i++)
            {
                int j = alignRight ? a.Length - b.Length + i : i;
                if (j >= 0 && j < a.Length)
                    result[i] = (byte)(a[j] & b[i]);
            }
            return result;
        }
    }
}
