/*
 * Exposes a native card-reader library to managed code through cdecl P/Invoke bindings for
 * initialisation, loading or setting and clearing configuration, and reading a card by PC/SC
 * handle or by reader name. Read results and trace output come back through registered callbacks
 * rather than return values. The version string comes back as a raw pointer and is decoded here as
 * UTF-8.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MultiConf.Classes
{
    public static class Iwm2OnPcsc
    {
        private const string DllName = "IWM2_DLL.dll";

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void init();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr getVersion();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void loadConfigFile([MarshalAs(UnmanagedType.LPStr)] string path);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void setConfig(byte addr, byte[] value, byte value_len);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void clearConfig();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void readCard(IntPtr hCard);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void readCardOnReader([MarshalAs(UnmanagedType.LPStr)] string reader);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CBRead(short status, string line);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void onRead(CBRead cb);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CBTrace(byte c);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void onTrace(CBTrace cb);

        /// <summary>
        /// Only function pointers reach the native side, so the caller must keep both delegate
        /// instances referenced while callbacks can fire, or the garbage collector may reclaim
        /// them.
        /// </summary>
        public static void SetCallbacks(CBRead cbRead, CBTrace cbTrace)
        {
            onRead(cbRead);
            onTrace(cbTrace);
        }

        public static string getVersionTextConst()
        {
            return PtrToStringUtf8(getVersion());
        }

        private static string PtrToStringUtf8(IntPtr ptr)
        {
            // A null pointer and a zero-length string both yield an empty string.
            if (ptr == IntPtr.Zero) return "";

            // find null terminator
            int len = 0;
            while (Marshal.ReadByte(ptr, len) != 0) len++;

            if (len == 0) return "";

            byte[] buf = new byte[len];
            Marshal.Copy(ptr, buf, 0, len);

            // The bytes are decoded as UTF-8, unlike the ANSI marshalling used for the other
            // string parameters.
            return Encoding.UTF8.GetString(buf);
        }
    }
}
