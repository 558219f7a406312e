// Part of the serial reader stand-ins (stubs/Iwm2Reader, stubs/OsdpSerialReader): the device end
// of a serial line, made as a Linux pseudo-terminal. The slave end is offered to programs under
// a name the OS lists as a serial port (a /dev/ttyUSB<N> symlink), e.g. /dev/ttyUSB90.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Mono.Unix;
using Mono.Unix.Native;

namespace VeldaNixStubs
{
    public class Pty
    {
        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern IntPtr write(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc", SetLastError = true)] static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc")] static extern void cfmakeraw(byte[] termios);
        [DllImport("libc", SetLastError = true)] static extern int symlink(string target, string link);

        const int O_RDWR = 2, O_NOCTTY = 0x100;

        int master, slave;
        public string SlavePath { get; private set; }
        public string LinkPath { get; private set; }

        public Pty(string link)
        {
            master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
                throw new IOException("no pseudo-terminal");
            SlavePath = Marshal.PtrToStringAnsi(ptsname(master));
            // Kept open so the line stays raw and the master never reads EIO between two users.
            slave = open(SlavePath, O_RDWR | O_NOCTTY);
            byte[] t = new byte[128];
            tcgetattr(slave, t);
            cfmakeraw(t);
            tcsetattr(slave, 0, t);
            if (link != null)
            {
                if (File.Exists(link))
                    File.Delete(link);
                if (symlink(SlavePath, link) != 0)
                    throw new IOException("cannot create " + link);
                LinkPath = link;
                // Ctrl+C or kill PID run no exit handler under Mono, so the link is removed here.
                UnixSignal[] stop = { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) };
                new Thread(() => { UnixSignal.WaitAny(stop); Remove(); Environment.Exit(1); }) { IsBackground = true }.Start();
            }
        }

        /// <summary>Blocks until at least one byte comes in.</summary>
        public int Read(byte[] buffer)
        {
            for (;;)
            {
                int n = (int)read(master, buffer, (IntPtr)buffer.Length);
                if (n > 0)
                    return n;
                Thread.Sleep(20);
            }
        }

        public void Write(byte[] data)
        {
            write(master, data, (IntPtr)data.Length);
        }

        public void Remove()
        {
            if (LinkPath != null && File.Exists(LinkPath))
                File.Delete(LinkPath);
        }
    }
}
