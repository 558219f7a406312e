/*
 * Calls the PC/SC smart card API through two import sets, picking Win or Lite on every call from
 * IsWindows. Each wrapper converts its sizes and return codes to int/uint, so callers see the same
 * signatures on both systems. SCARD.Readers builds on them: it opens a context, asks for the
 * reader list's length, fetches the list, splits it into names, and always releases the context.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace VeldaNix.PCSC
{
    /// <summary>
    /// The system's PC/SC library: winscard.dll on Windows, libpcsclite.so.1 elsewhere. On
    /// pcsc-lite DWORD, LONG and the handles are native longs (64-bit here), on Windows DWORD and
    /// LONG are 32-bit, so every call goes through one of the two import sets.
    /// </summary>
    internal static class NativeSCard
    {
        /// <summary>
        /// PC/SC constants, declared as uint. Win imports take them as they are; Lite imports take
        /// them widened to IntPtr.
        /// </summary>
        public const uint SCOPE_SYSTEM = 2;
        public const uint SHARE_SHARED = 2;
        public const uint SHARE_DIRECT = 3;
        public const uint PROTOCOL_T0 = 1;
        public const uint PROTOCOL_T1 = 2;
        public const uint LEAVE_CARD = 0;
        public const uint STATE_PRESENT = 0x20;

        /// <summary>
        /// Only Win32NT counts as Windows; every other platform goes through Lite.
        /// </summary>
        public static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        static class Win
        {
            [DllImport("winscard.dll")] public static extern int SCardEstablishContext(uint scope, IntPtr r1, IntPtr r2, out IntPtr ctx);
            [DllImport("winscard.dll")] public static extern int SCardReleaseContext(IntPtr ctx);
            /// <summary>
            /// The ...A entry points take and return single-byte strings, matching the ANSI
            /// marshalling of the reader name and the ASCII decoding in Readers.
            /// </summary>
            [DllImport("winscard.dll", EntryPoint = "SCardListReadersA")] public static extern int SCardListReaders(IntPtr ctx, IntPtr groups, byte[] readers, ref uint len);
            [DllImport("winscard.dll", EntryPoint = "SCardConnectA")] public static extern int SCardConnect(IntPtr ctx, string reader, uint share, uint protocols, out IntPtr card, out uint active);
            [DllImport("winscard.dll")] public static extern int SCardDisconnect(IntPtr card, uint disposition);
            [DllImport("winscard.dll")] public static extern int SCardControl(IntPtr card, uint code, byte[] send, uint sendLen, byte[] recv, uint recvLen, out uint returned);
            [DllImport("winscard.dll", EntryPoint = "SCardGetStatusChangeA")] public static extern int SCardGetStatusChange(IntPtr ctx, uint timeout, IntPtr states, uint count);
            [DllImport("winscard.dll")] public static extern int SCardTransmit(IntPtr card, uint[] sendPci, byte[] send, uint sendLen, IntPtr recvPci, byte[] recv, ref uint recvLen);
        }

        static class Lite
        {
            const string Lib = "libpcsclite.so.1";
            [DllImport(Lib)] public static extern IntPtr SCardEstablishContext(IntPtr scope, IntPtr r1, IntPtr r2, out IntPtr ctx);
            [DllImport(Lib)] public static extern IntPtr SCardReleaseContext(IntPtr ctx);
            [DllImport(Lib)] public static extern IntPtr SCardListReaders(IntPtr ctx, IntPtr groups, byte[] readers, ref IntPtr len);
            [DllImport(Lib)] public static extern IntPtr SCardConnect(IntPtr ctx, string reader, IntPtr share, IntPtr protocols, out IntPtr card, out IntPtr active);
            [DllImport(Lib)] public static extern IntPtr SCardDisconnect(IntPtr card, IntPtr disposition);
            [DllImport(Lib)] public static extern IntPtr SCardControl(IntPtr card, IntPtr code, byte[] send, IntPtr sendLen, byte[] recv, IntPtr recvLen, out IntPtr returned);
            [DllImport(Lib)] public static extern IntPtr SCardGetStatusChange(IntPtr ctx, IntPtr timeout, IntPtr states, IntPtr count);
            [DllImport(Lib)] public static extern IntPtr SCardTransmit(IntPtr card, IntPtr[] sendPci, byte[] send, IntPtr sendLen, IntPtr recvPci, byte[] recv, ref IntPtr recvLen);
        }

        /// <summary>
        /// Keeps the low 32 bits, so a code whose bit 31 is set comes out negative, the same int
        /// Windows returns; 0 stays 0.
        /// </summary>
        static int R(IntPtr rc) { return unchecked((int)rc.ToInt64()); }

        public static int EstablishContext(out IntPtr ctx)
        {
            return IsWindows ? Win.SCardEstablishContext(SCOPE_SYSTEM, IntPtr.Zero, IntPtr.Zero, out ctx)
                             : R(Lite.SCardEstablishContext((IntPtr)SCOPE_SYSTEM, IntPtr.Zero, IntPtr.Zero, out ctx));
        }

        public static void ReleaseContext(IntPtr ctx)
        {
            if (IsWindows) Win.SCardReleaseContext(ctx); else Lite.SCardReleaseContext(ctx);
        }

        public static int ListReaders(IntPtr ctx, byte[] buffer, ref int len)
        {
            int rc;
            // len goes in as the buffer size and comes back as the length the library reports.
            // With a null buffer it reports the size needed.
            if (IsWindows) { uint l = (uint)len; rc = Win.SCardListReaders(ctx, IntPtr.Zero, buffer, ref l); len = (int)l; }
            else { IntPtr l = (IntPtr)len; rc = R(Lite.SCardListReaders(ctx, IntPtr.Zero, buffer, ref l)); len = (int)l; }
            return rc;
        }

        public static int Connect(IntPtr ctx, string reader, uint share, uint protocols, out IntPtr card, out uint active)
        {
            if (IsWindows) { return Win.SCardConnect(ctx, reader, share, protocols, out card, out active); }
            // active comes back as a native long and is cut down to uint.
            IntPtr b; int rc = R(Lite.SCardConnect(ctx, reader, (IntPtr)share, (IntPtr)protocols, out card, out b)); active = (uint)b; return rc;
        }

        public static void Disconnect(IntPtr card)
        {
            if (IsWindows) Win.SCardDisconnect(card, LEAVE_CARD); else Lite.SCardDisconnect(card, (IntPtr)LEAVE_CARD);
        }

        /// <summary>The vendor escape control code: SCARD_CTL_CODE(3500) of each library.</summary>
        public static uint EscapeCode { get { return IsWindows ? (0x31u << 16) | (3500u << 2) : 0x42000000u + 3500u; } }

        public static int Control(IntPtr card, byte[] send, byte[] recv, out int returned)
        {
            if (IsWindows) { uint r; int rc = Win.SCardControl(card, EscapeCode, send, (uint)send.Length, recv, (uint)recv.Length, out r); returned = (int)r; return rc; }
            // returned is the number of bytes the library wrote into recv. The recv length is
            // passed as its capacity.
            IntPtr n; int rc2 = R(Lite.SCardControl(card, (IntPtr)EscapeCode, send, (IntPtr)send.Length, recv, (IntPtr)recv.Length, out n)); returned = (int)n; return rc2;
        }

        /// <summary>
        /// Sends an APDU to the card under the protocol the connection is using.
        /// </summary>
        public static int Transmit(IntPtr card, uint protocol, byte[] send, byte[] recv, out int returned)
        {
            // The send PCI is a two-field structure: the protocol and the structure's own length
            // (two 32-bit fields, 8 bytes, on Windows; two native longs, 2 * IntPtr.Size, on
            // pcsc-lite). The receive PCI is left null, and r goes in as recv's capacity and comes
            // back as the received count.
            if (IsWindows) { uint r = (uint)recv.Length; int rc = Win.SCardTransmit(card, new uint[] { protocol, 8 }, send, (uint)send.Length, IntPtr.Zero, recv, ref r); returned = (int)r; return rc; }
            IntPtr n = (IntPtr)recv.Length; int rc2 = R(Lite.SCardTransmit(card, new IntPtr[] { (IntPtr)protocol, (IntPtr)(2 * IntPtr.Size) }, send, (IntPtr)send.Length, IntPtr.Zero, recv, ref n)); returned = (int)n; return rc2;
        }

        /// <summary>
        /// One SCARD_READERSTATE, laid out by hand: szReader, pvUserData, dwCurrentState,
        /// dwEventState, cbAtr, rgbAtr. Returns dwEventState, or 0 on failure.
        /// </summary>
        public static uint GetEventState(IntPtr ctx, string reader)
        {
            // On Windows, DWORD is 4 bytes even in a 64-bit process; on pcsc-lite it is
            // pointer-sized.
            int dword = IsWindows ? 4 : IntPtr.Size;
            IntPtr name = Marshal.StringToHGlobalAnsi(reader);
            IntPtr state = Marshal.AllocHGlobal(128);
            try
            {
                // The 128 zeroed bytes hold the whole structure, so pvUserData and dwCurrentState
                // start at 0.
                for (int i = 0; i < 128; i++) Marshal.WriteByte(state, i, 0);
                // The name pointer stored at offset 0 must stay valid until the call returns,
                // which is why it is freed only in finally.
                Marshal.WriteIntPtr(state, 0, name);
                int rc = IsWindows ? Win.SCardGetStatusChange(ctx, 0, state, 1)
                                   : R(Lite.SCardGetStatusChange(ctx, IntPtr.Zero, state, (IntPtr)1));
                if (rc != 0)
                    return 0;
                // dwEventState comes after two pointers and dwCurrentState. On 64-bit Windows that
                // is 16 + 4 = 20 and a 32-bit read; on 64-bit pcsc-lite it is 16 + 8 = 24 and a
                // 64-bit read, cut to its low 32 bits.
                int offset = 2 * IntPtr.Size + dword;
                return dword == 4 ? (uint)Marshal.ReadInt32(state, offset) : (uint)Marshal.ReadInt64(state, offset);
            }
            finally
            {
                Marshal.FreeHGlobal(state);
                Marshal.FreeHGlobal(name);
            }
        }
    }

    public static class SCARD
    {
        /// <summary>
        /// Names of the readers the PC/SC service knows; null when there is no service or no
        /// reader.
        /// </summary>
        public static string[] Readers
        {
            get
            {
                IntPtr ctx;
                try
                {
                    if (NativeSCard.EstablishContext(out ctx) != 0)
                        return null;
                }
                catch (Exception)
                {
                    // No PC/SC library on this machine
                    return null;
                }

                try
                {
                    int len = 0;
                    // The first call passes no buffer and only learns the length. Any nonzero
                    // result or a length of 0 gives null.
                    if (NativeSCard.ListReaders(ctx, null, ref len) != 0 || len <= 0)
                        return null;
                    byte[] buffer = new byte[len];
                    if (NativeSCard.ListReaders(ctx, buffer, ref len) != 0)
                        return null;
                    List<string> names = new List<string>();
                    // The buffer holds names each ended by '\0', plus a final '\0'. Splitting
                    // "A\0B\0\0" gives "A", "B" and empty pieces, and the empty pieces are
                    // dropped.
                    foreach (string s in Encoding.ASCII.GetString(buffer, 0, len).Split('\0'))
                        if (s.Length > 0)
                            names.Add(s);
                    return names.ToArray();
                }
                finally
                {
                    // Reached only after EstablishContext succeeded, so the context released here
                    // is always a real one.
                    NativeSCard.ReleaseContext(ctx);
                }
            }
        }
    }
}
