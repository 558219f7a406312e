/*
 * Calls the user32 TrackMouseEvent function so a window gets another hover notification after the
 * previous one was delivered, and does nothing on Unix.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace VeldaNix.LibCs.Windows
{
    public static class MouseInput
    {
        [StructLayout(LayoutKind.Sequential)]
        struct TRACKMOUSEEVENT
        {
            public int cbSize;
            public uint dwFlags;
            public IntPtr hwndTrack;
            public uint dwHoverTime;
        }

        const uint TME_HOVER = 0x00000001;

        [DllImport("user32.dll")]
        static extern bool TrackMouseEvent(ref TRACKMOUSEEVENT tme);

        /// <summary>
        /// Re-arms the hover tracking of a window, so that MouseHover fires again.
        /// </summary>
        public static void ResetMouseHover(IntPtr handle)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                return; // TrackMouseEvent is a Windows call
            TRACKMOUSEEVENT tme = new TRACKMOUSEEVENT();
            // The call reads cbSize to know the structure's size.
            tme.cbSize = Marshal.SizeOf(tme);
            tme.dwFlags = TME_HOVER;
            tme.hwndTrack = handle;
            // The hover delay is the system setting, in milliseconds.
            tme.dwHoverTime = (uint)SystemInformation.MouseHoverTime;
            TrackMouseEvent(ref tme);
        }
    }
}
