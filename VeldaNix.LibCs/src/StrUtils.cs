using System;
using System.Text;

namespace VeldaNix.LibCs
{
    public static class StrUtils
    {
        /// <summary>
        /// yes/no, true/false, on/off, 1/0 (any case). Any other text, or null, is false.
        /// </summary>
        public static bool ReadBoolean(string text)
        {
            if (text == null)
                return false;
            switch (text.Trim().ToLowerInvariant())
            {
                case "yes":
                case "y":
                case "true":
                case "on":
                case "1":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The ASCII text of data, up to its first zero byte.
        /// </summary>
        public static string ToStr(byte[] data)
        {
            if (data == null)
                return "";
            int length = Array.IndexOf(data, (byte)0);
            if (length < 0)
                length = data.Length;
            return Encoding.ASCII.GetString(data, 0, length);
        }

        public static byte[] ToBytes_UTF8(string text, bool addTerminator)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
            if (!addTerminator)
                return bytes;
            byte[] result = new byte[bytes.Length + 1];
            Array.Copy(bytes, result, bytes.Length);
            return result;
        }
    }
}
