// Stand-in for an OSDP reader (peripheral device at address 0x7F) on a serial line, as MultiConf's
// ReaderOsdpSerial drives it through the OSDP control panel: POLL -> ACK, ID -> PDID (12 bytes),
// and the manufacturer commands (0x80, OUI F5 65 3F) reset (02), clear all registers (1C),
// write/erase register (1E rr [value]) and write secure-element entry (23 ee [key]) -> ACK.
// Any other command gets a NAK. Frames with a bad CRC/checksum or for another address are ignored.
// Registers ("XX") and secure-element entries ("SE.XX") are written to --regs FILE on every change.
//   mono bin/osdp-serial-reader-sim.exe --serial /dev/ttyUSB91 [--regs FILE]
using System;
using System.Collections.Generic;
using VeldaNixStubs;

namespace OsdpSerialReaderSim
{
    class Program
    {
        const byte SOM = 0x53, Address = 0x7F;
        static RegisterFile regs;

        static int Main(string[] args)
        {
            string link = null, regsPath = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--serial") link = args[++i];
                else if (args[i] == "--regs") regsPath = args[++i];
                else { Console.Error.WriteLine("usage: osdp-serial-reader-sim --serial LINK [--regs FILE]"); return 1; }
            }
            if (link == null) { Console.Error.WriteLine("give --serial LINK"); return 1; }
            regs = new RegisterFile(regsPath);
            Pty pty = new Pty(link);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => pty.Remove();
            Console.WriteLine("OSDP reader 0x7F on " + link + " (" + pty.SlavePath + ")");

            List<byte> input = new List<byte>();
            byte[] buffer = new byte[512];
            for (;;)
            {
                int n = pty.Read(buffer);
                for (int i = 0; i < n; i++) input.Add(buffer[i]);
                for (;;)
                {
                    int som = input.IndexOf(SOM);
                    if (som < 0) { input.Clear(); break; }
                    if (som > 0) input.RemoveRange(0, som);
                    if (input.Count < 4) break;
                    int len = input[2] | (input[3] << 8);
                    if (len < 7 || len > 1440) { input.RemoveAt(0); continue; }
                    if (input.Count < len) break;
                    byte[] frame = input.GetRange(0, len).ToArray();
                    byte[] reply = Handle(frame);
                    if (reply == null)
                    {
                        input.RemoveAt(0);   // not a frame for us: resync on the next SOM
                        continue;
                    }
                    input.RemoveRange(0, len);
                    if (reply.Length > 0)
                        pty.Write(reply);
                }
            }
        }

        static ushort Crc(byte[] d, int len)
        {
            ushort crc = 0x1D0F;
            for (int i = 0; i < len; i++)
            {
                crc ^= (ushort)(d[i] << 8);
                for (int b = 0; b < 8; b++)
                    crc = (ushort)((crc & 0x8000) != 0 ? (crc << 1) ^ 0x1021 : crc << 1);
            }
            return crc;
        }

        static byte Checksum(byte[] d, int len)
        {
            int s = 0;
            for (int i = 0; i < len; i++) s += d[i];
            return (byte)(-s);
        }

        /// <summary>null: not a valid frame; empty: valid but not answered.</summary>
        static byte[] Handle(byte[] f)
        {
            int len = f.Length;
            byte ctrl = f[4];
            bool useCrc = (ctrl & 0x04) != 0;
            if (useCrc ? Crc(f, len - 2) != (f[len - 2] | (f[len - 1] << 8)) : Checksum(f, len - 1) != f[len - 1])
                return null;
            if ((f[1] & 0x7F) != Address || (f[1] & 0x80) != 0)
                return new byte[0];
            int start = 5;
            if ((ctrl & 0x08) != 0)
                start += f[5];               // security block, not used by this reader
            int end = len - (useCrc ? 2 : 1);
            byte code = f[start];
            byte[] data = new byte[end - start - 1];
            Array.Copy(f, start + 1, data, 0, data.Length);
            Console.WriteLine("<< " + code.ToString("X2") + " " + BitConverter.ToString(data));

            byte replyCode = 0x40;                       // ACK
            byte[] replyData = new byte[0];
            if (code == 0x60)
            {
                // POLL
            }
            else if (code == 0x61)
            {
                // ID: vendor F5 65 3F, model 1, version 1, serial, firmware 2.0.7
                replyCode = 0x45;
                replyData = new byte[] { 0xF5, 0x65, 0x3F, 0x01, 0x01, 0x01, 0x00, 0x00, 0x7F, 0x02, 0x00, 0x07 };
            }
            else if (code == 0x80 && data.Length >= 4 && data[0] == 0xF5 && data[1] == 0x65 && data[2] == 0x3F)
            {
                byte sub = data[3];
                if (sub == 0x02) regs.Count("resets");
                else if (sub == 0x1C) { regs.Clear(""); regs.Count("clears"); }
                else if (sub == 0x1E && data.Length >= 5) Store(data[4].ToString("X2"), data, 5);
                else if (sub == 0x23 && data.Length >= 5) Store("SE." + data[4].ToString("X2"), data, 5);
                else { replyCode = 0x41; replyData = new byte[] { 0x03 }; }
            }
            else
            {
                replyCode = 0x41;                        // NAK: unknown command
                replyData = new byte[] { 0x03 };
            }

            int rlen = 6 + replyData.Length + (useCrc ? 2 : 1);
            byte[] r = new byte[rlen];
            r[0] = SOM;
            r[1] = (byte)(Address | 0x80);
            r[2] = (byte)(rlen & 0xFF);
            r[3] = (byte)(rlen >> 8);
            r[4] = (byte)((ctrl & 0x03) | (useCrc ? 0x04 : 0));
            r[5] = replyCode;
            Array.Copy(replyData, 0, r, 6, replyData.Length);
            if (useCrc)
            {
                ushort c = Crc(r, rlen - 2);
                r[rlen - 2] = (byte)(c & 0xFF);
                r[rlen - 1] = (byte)(c >> 8);
            }
            else
                r[rlen - 1] = Checksum(r, rlen - 1);
            Console.WriteLine(">> " + replyCode.ToString("X2") + " " + BitConverter.ToString(replyData));
            return r;
        }

        static void Store(string key, byte[] data, int offset)
        {
            string hex = data.Length > offset ? BitConverter.ToString(data, offset, data.Length - offset).Replace("-", "") : "";
            regs.Set(key, hex);
            Console.WriteLine("   " + key + "=" + (hex.Length == 0 ? "(erased)" : hex));
        }
    }
}
