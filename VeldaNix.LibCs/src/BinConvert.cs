using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace VeldaNix.LibCs
{
    /// <summary>
    /// Conversions between bytes, numbers and their hexadecimal or decimal text.
    /// Hex text is upper case, two digits a byte, with no separator.
    /// </summary>
    public static class BinConvert
    {
        public static string ToHex(this byte[] data)
        {
            if (data == null)
                return "";
            return ToHex(data, 0, data.Length);
        }

        public static string ToHex(byte[] data, int offset, int length)
        {
            if (data == null)
                return "";
            StringBuilder sb = new StringBuilder(2 * length);
            for (int i = offset; i < offset + length && i < data.Length; i++)
                sb.Append(data[i].ToString("X2"));
            return sb.ToString();
        }

        public static string ToHex(byte value)
        {
            return value.ToString("X2");
        }

        public static string ToHex(ushort value)
        {
            return value.ToString("X4");
        }

        public static string ToHex(this uint value)
        {
            return value.ToString("X8");
        }

        public static bool IsHex(char c)
        {
            return (c >= '0' && c <= '9') || (c >= 'A' && c <= 'F') || (c >= 'a' && c <= 'f');
        }

        /// <summary>
        /// Bytes of a hex text. An empty text (or null) gives null; an odd-length or non-hex text
        /// throws a FormatException.
        /// </summary>
        public static byte[] HexToBytes(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            if ((text.Length % 2) != 0)
                throw new FormatException("Odd number of hex digits");
            byte[] result = new byte[text.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                if (!IsHex(text[2 * i]) || !IsHex(text[2 * i + 1]))
                    throw new FormatException("Invalid hex digit");
                result[i] = Convert.ToByte(text.Substring(2 * i, 2), 16);
            }
            return result;
        }

        public static byte HexToByte(string text)
        {
            return Convert.ToByte(text, 16);
        }

        /// <summary>
        /// Bytes of a hex text that may carry a "0x" prefix and separators (space, ':', '-');
        /// null when it can't be read.
        /// </summary>
        public static byte[] ParseHex(string text)
        {
            if (text == null)
                return null;
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                text = text.Substring(2);
            text = text.Replace(" ", "").Replace(":", "").Replace("-", "");
            try
            {
                return HexToBytes(text);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        public static int ParseHexInt32(string text)
        {
            return (int)ParseHexUInt32(text);
        }

        public static uint ParseHexUInt32(string text)
        {
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                text = text.Substring(2);
            return UInt32.Parse(text, NumberStyles.AllowHexSpecifier);
        }

        /// <summary>
        /// A decimal number, or a hex one with a "0x" prefix. Throws on bad text.
        /// </summary>
        public static int ParseInt(string text)
        {
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return ParseHexInt32(text);
            return Int32.Parse(text, CultureInfo.InvariantCulture);
        }

        public static uint ParseUInt(string text)
        {
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return ParseHexUInt32(text);
            return UInt32.Parse(text, CultureInfo.InvariantCulture);
        }

        public static uint ParseDW(string text)
        {
            return ParseUInt(text);
        }

        public static int SparseBitcount(int value)
        {
            int count = 0;
            while (value != 0)
            {
                value &= value - 1;
                count++;
            }
            return count;
        }

        /// <summary>
        /// A decimal text as the fewest big-endian bytes (at least one).
        /// </summary>
        public static byte[] DecimalASCII_to_BYTEArray(string text)
        {
            BigInteger value = BigInteger.Parse(text.Trim(), CultureInfo.InvariantCulture);
            List<byte> bytes = new List<byte>(value.ToByteArray());
            while (bytes.Count > 1 && bytes[bytes.Count - 1] == 0)
                bytes.RemoveAt(bytes.Count - 1);
            bytes.Reverse();
            return bytes.ToArray();
        }
    }
}
