/*
 * Drives the smartreader UDP tools and the Mk2 block encoding through xunit tests. Frame and
 * Concat build test datagrams. RunListen starts the listener under a terminal, waits until its
 * port shows up in the kernel's UDP table, sends datagrams and collects the printed output, which
 * Count then measures. The send test runs a reader simulator on a thread and a library Listener as
 * the host, so the send tool's requests and the replies pass over loopback. The last tests call
 * Serialize and Deserialize directly and compare hex strings or decoded fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using VeldaNix.LibCs;
using VeldaNix.SmartReader.Mk2Link;
using Xunit;

namespace VeldaNix.Tests
{
    public class UdpToolTests
    {
        /// <summary>
        /// Builds one serialized block from a MAC, a sequence and a flat list of tag/value pairs.
        /// Each tag must be a boxed int and each value a byte array, and the list must have an even
        /// count, because the loop reads i and i+1 together.
        /// </summary>
        private static byte[] Frame(ulong mac, ulong seq, bool crc, params object[] tagsAndValues)
        {
            var b = new Mk2Protocol.HostToDeviceBlock((byte)Mk2Protocol.BlockType.DeviceToHost);
            b.SetMacAddress(mac);
            // BitConverter gives the machine's byte order, which is little-endian on common
            // hardware, and ReverseBytes turns it into big-endian. For example, seq 5 becomes 00
            // 00 00 00 00 00 00 05, which the listener prints as Sequence=00000000:00000005.
            b.SetSequence(BitConverter.GetBytes(seq).ReverseBytes());
            b.SendChecksum = crc;
            for (int i = 0; i < tagsAndValues.Length; i += 2)
                b.SetValue((Mk2Protocol.HostToDeviceTag)(int)tagsAndValues[i], (byte[])tagsAndValues[i + 1]);
            return b.Serialize();
        }

        /// <summary>
        /// Joins two arrays into a new one so that several blocks travel in one datagram; neither
        /// input is changed.
        /// </summary>
        private static byte[] Concat(byte[] a, byte[] b)
        {
            byte[] r = new byte[a.Length + b.Length];
            a.CopyTo(r, 0);
            b.CopyTo(r, a.Length);
            return r;
        }

        /// <summary>
        /// Runs smartreader-udp-listen on a terminal (it waits for a key), sends the datagrams once
        /// it listens, then presses a key and returns what it printed.
        /// </summary>
        private static string RunListen(int port, string options, params byte[][] datagrams)
        {
            // The tool is run under script, which gives it a pseudo-terminal, and mono, because it
            // waits for a key press before it exits.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "smartreader-udp-listen.exe");
            var info = new ProcessStartInfo("script", "-qfc \"mono " + exe + " -p" + port + " " + options + "\" /dev/null")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using (Process p = Process.Start(info))
            {
                // Reading starts right away and runs in the background, so the child never blocks
                // on a full output pipe while this thread polls and sends.
                var output = p.StandardOutput.ReadToEndAsync();
                // /proc/net/udp lists ports as four upper-case hex digits after a colon. For
                // example, 47697 is written ":BA51 ", and the colon and space stop a match on part
                // of a longer field.
                string hex = ":" + port.ToString("X4") + " ";
                // Polls for up to 30 s (300 × 100 ms); if the port never appears, the datagrams
                // are sent anyway and the test's own assertions catch the gap.
                for (int i = 0; i < 300 && !File.ReadAllText("/proc/net/udp").Contains(hex); i++)
                    Thread.Sleep(100);
                using (var udp = new UdpClient())
                    foreach (byte[] d in datagrams)
                        udp.Send(d, d.Length, new IPEndPoint(IPAddress.Loopback, port));
                // Gives the listener time to receive and print before the key press ends it.
                Thread.Sleep(1000);
                p.StandardInput.Write("x");
                p.StandardInput.Flush();
                Assert.True(p.WaitForExit(30000));
                // The process has exited by now, so the read task has reached end of stream.
                return output.Result;
            }
        }

        /// <summary>
        /// Counts non-overlapping occurrences: splitting on the part yields one more piece than
        /// there are matches. For example, "aXbXc" split on "X" gives 3 pieces, so the count is 2.
        /// </summary>
        private static int Count(string text, string part)
        {
            return text.Split(new[] { part }, StringSplitOptions.None).Length - 1;
        }

        [Fact]
        public void HelpVersionAndBadCommandLines()
        {
            string output;
            Assert.Equal(0, ProgramRunner.Run("smartreader-udp-listen.exe", "--help", out output));
            Assert.Contains("--show-content=<yes|no> (-c)", output);
            Assert.Equal(0, ProgramRunner.Run("smartreader-udp-listen.exe", "--version", out output));
            Assert.Contains("smartreader-udp-listen version 1.0.0", output);
            // 70000 is above the highest UDP port, 65535; the tools report bad command lines with
            // exit code 255.
            Assert.Equal(255, ProgramRunner.Run("smartreader-udp-listen.exe", "-p 70000", out output));
            Assert.Contains("Port is invalid", output);
            Assert.Equal(0, ProgramRunner.Run("smartreader-udp-send.exe", "--help", out output));
            Assert.Contains("SetBuzzer <DATA>", output);
            Assert.Equal(0, ProgramRunner.Run("smartreader-udp-send.exe", "-V", out output));
            Assert.Contains("smartreader-udp-send version 1.0.0", output);
            Assert.Equal(255, ProgramRunner.Run("smartreader-udp-send.exe", "GetDeviceName -a 127.0.0.300", out output));
            Assert.Contains("Invalid address", output);
            Assert.Equal(255, ProgramRunner.Run("smartreader-udp-send.exe", "-a 127.0.0.1 -p 4000", out output));
            Assert.Contains("No ACTION specified", output);
            Assert.Equal(255, ProgramRunner.Run("smartreader-udp-send.exe", "Nothing -a 127.0.0.1", out output));
            Assert.Contains("Invalid ACTION on command line", output);
        }

        [Fact]
        public void ListenPrintsEachBlockOfADatagramOnceWithNames()
        {
            byte[] two = Concat(Frame(0x001122334455, 5, true, 0xC000, new byte[] { 0 }, 0xC001, new byte[] { 1 }),
                                Frame(0x0011223344AA, 6, false, 0x0001, new byte[] { 0x41 }));
            // The second datagram repeats both blocks (same MAC and sequence): not shown again
            string output = RunListen(47697, "", two, two);
            // The count of exactly 1 for each MAC shows that the repeated datagram's blocks were
            // dropped as duplicates.
            Assert.Equal(1, Count(output, "MAC=001122334455 IP=127.0.0.1:"));
            Assert.Equal(1, Count(output, "MAC=0011223344AA IP=127.0.0.1:"));
            Assert.Equal(1, Count(output, "(UDP) Sequence=00000000:00000005"));
            Assert.Contains("\tC001 (InputChange#1)=01", output);
            Assert.Contains("\t01 (DeviceName)=41", output);
            Assert.Contains("Success!", output);
        }

        [Fact]
        public void ListenShowDuplicatesContentAndNamesOptions()
        {
            byte[] one = Frame(0x001122334455, 7, true, 0x0003, new byte[] { 0x53 });
            // With duplicates shown, both copies of the block are printed. With -nno, the content
            // line shows the bare tag with no name in parentheses.
            string output = RunListen(47695, "--show-duplicates=yes -nno -q", one, one);
            Assert.Equal(2, Count(output, "Sequence=00000000:00000007"));
            Assert.Equal(2, Count(output, "\t03=53"));
            output = RunListen(47695, "-cno", one);
            Assert.Contains("Sequence=00000000:00000007", output);
            // With -cno, only the header line is printed, so no tab-indented content line appears
            // at all.
            Assert.DoesNotContain("\t", output);
        }

        [Fact]
        public void SendReachesTheReaderAndItsRepliesComeBack()
        {
            const int devicePort = 47698, hostPort = 47699;
            var blocks = new List<Mk2Protocol.DeviceToHostBlock>();
            // ShowDuplicates is on so that every reply reaches the list, even if two replies have
            // the same MAC and sequence.
            var host = new Mk2NetworkUdp.Listener(hostPort) { ShowDuplicates = true };
            // The lock makes sure blocks are added one at a time, even if the listener's callback
            // runs off the test thread.
            host.OnBlockReceived = b => { lock (blocks) blocks.Add(b); };
            Assert.True(host.Start());
            try
            {
                using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, devicePort)))
                {
                    // The simulator serves on the bound device socket and answers to hostPort; the
                    // 4 matches the four send invocations below.
                    var reader = new Thread(() => new Mk2ReaderSimulator.Program().Serve(udp, hostPort, 4));
                    reader.Start();
                    string output, at = " -a 127.0.0.1 -p " + devicePort;
                    Assert.Equal(0, ProgramRunner.Run("smartreader-udp-send.exe", "GetDeviceName" + at + " -d 001122334455 -s 0000000100000002", out output));
                    // Option values given as separate words are not taken for ACTION or DATA
                    Assert.Equal(0, ProgramRunner.Run("smartreader-udp-send.exe", "SetBuzzer" + at + " -c no -q 0102", out output));
                    Assert.Equal(0, ProgramRunner.Run("smartreader-udp-send.exe", "GetGlobalStatus --address 127.0.0.1 --port " + devicePort, out output));
                    Assert.Equal(0, ProgramRunner.Run("smartreader-udp-send.exe", "GetDeviceName" + at + " -d 00AABBCCDDEE", out output));
                    // The simulator thread must finish within 10 s, after which the socket is
                    // disposed.
                    Assert.True(reader.Join(10000));
                }
                // Gives the last reply time to reach the host listener before it is stopped.
                Thread.Sleep(500);
            }
            finally
            {
                // Runs even when an assertion fails, so the host port is released for later tests.
                host.Stop();
            }
            // Four requests were sent, but only three replies are expected. The list order follows
            // arrival, which the index checks below depend on.
            Assert.Equal(3, blocks.Count);
            Assert.Equal(0x0000000100000002UL, blocks[0].Sequence);
            Assert.Equal("Mk2 stand-in", System.Text.Encoding.ASCII.GetString(blocks[0].GetValue(Mk2Protocol.DeviceToHostTag.DeviceName)));
            // The SetBuzzer call was given -c no, and its reply is checked here for having no
            // checksum.
            Assert.False(blocks[1].HasChecksum);
            Assert.Equal(new byte[] { 0xD1, 0x00 }, blocks[1].GetValue(Mk2Protocol.DeviceToHostTag.ReaderSequenceDone));
            Assert.Equal(new byte[] { 0x01, 0x02 }, blocks[2].GetValue(0xD100));
        }

        [Fact]
        public void BlockSerializeRulesAndCrc()
        {
            var buzzer = new Mk2Protocol.HostToDeviceBlock(Mk2Protocol.BlockType.I) { SendChecksum = true };
            buzzer.SetValue(Mk2Protocol.HostToDeviceTag.SetBuzzer, new byte[] { 1, 2 });
            // CRC32 (reflected 0xEDB88320, no final XOR) over length and type, little-endian
            Assert.Equal("0B04D10002010287E401BB", buzzer.Serialize().ToHex());

            // MAC and sequence bytes go into the frame exactly as given, between the header and
            // the tag data. SendChecksum is left off, so no CRC bytes trail.
            var output = new Mk2Protocol.HostToDeviceBlock(Mk2Protocol.BlockType.I);
            output.SetMacAddress(new byte[] { 0, 0x11, 0x22, 0x33, 0x44, 0x55 });
            output.SetSequence(new byte[] { 0, 0, 0, 1, 0, 0, 0, 2 });
            output.SetValue(Mk2Protocol.HostToDeviceTag.SetOutput, 3, new byte[] { 1 });
            Assert.Equal("1403" + "001122334455" + "0000000100000002" + "9003" + "0101", output.Serialize().ToHex());

            // Tags set without a value still carry their (zero) length byte
            var queries = new Mk2Protocol.HostToDeviceBlock(Mk2Protocol.BlockType.I);
            queries.SetValue(Mk2Protocol.HostToDeviceTag.GetDeviceName, null);
            queries.SetValue(Mk2Protocol.HostToDeviceTag.GetDeviceSerialNumber, null);
            Assert.Equal("0600" + "0100" + "0300", queries.Serialize().ToHex());
        }

        [Fact]
        public void BlockDeserializeRules()
        {
            byte[] rest;
            byte[] frame = BinConvertHex("1C870011223344550000000000000005C0000100C0010101D7DD8D9A");
            // A block that uses up the whole input leaves rest null.
            var block = Mk2Protocol.DeviceToHostBlock.Deserialize(Mk2Protocol.EChannel.NetworkUdp, null, frame, out rest);
            Assert.Null(rest);
            Assert.True(block.HasMacAddress && block.HasSequence && block.HasChecksum);
            Assert.Equal(0x001122334455UL, block.MacAddress);
            Assert.Equal(5UL, block.Sequence);
            Assert.Equal(0x80, block.Type);
            Assert.Equal(0xC000, block.FirstTag);
            Assert.Equal(new byte[] { 1 }, block.GetValue(0xC001));

            // A wrong CRC, a length past the end and a length under 2 give no block
            byte[] bad = (byte[])frame.Clone();
            // Flipping one bit of the final byte changes the checksum, which is then expected to
            // fail validation.
            bad[bad.Length - 1] ^= 1;
            Assert.Null(Mk2Protocol.DeviceToHostBlock.Deserialize(Mk2Protocol.EChannel.NetworkUdp, null, bad, out rest));
            Assert.Null(Mk2Protocol.DeviceToHostBlock.Deserialize(Mk2Protocol.EChannel.NetworkUdp, null, BinConvertHex("0680010101"), out rest));
            Assert.Null(Mk2Protocol.DeviceToHostBlock.Deserialize(Mk2Protocol.EChannel.NetworkUdp, null, BinConvertHex("0180"), out rest));
            // A truncated TLV ends the decoding and keeps the entries before it
            block = Mk2Protocol.DeviceToHostBlock.Deserialize(Mk2Protocol.EChannel.NetworkUdp, null, BinConvertHex("0680010141B1"), out rest);
            Assert.Single(block.DataPieces);
            Assert.Equal(new byte[] { 0x41 }, block.GetValue(Mk2Protocol.DeviceToHostTag.DeviceName));
        }

        [Fact]
        public void MultiBlockDatagramHandsBackTheRest()
        {
            byte[] rest;
            // An empty frame and a frame holding only its CRC carry no payload (BinUtils.Copy length 0 = the rest)
            byte[] datagram = BinConvertHex("0280" + "0684BF0DA902" + "0580010141" + "0680030253" + "4E" + "0580B10000");
            var empty = Mk2Protocol.DeviceToHostBlock.Deserialize(Mk2Protocol.EChannel.NetworkUdp, null, datagram, out rest);
            Assert.Empty(empty.Payload);
            // Each call decodes one block from the front and hands back the remaining bytes, which
            // the next call takes as input.
            empty = Mk2Protocol.DeviceToHostBlock.Deserialize(Mk2Protocol.EChannel.NetworkUdp, null, rest, out rest);
            Assert.True(empty.HasChecksum && empty.IsEmpty);
            Assert.Empty(empty.Payload);
            var first = Mk2Protocol.DeviceToHostBlock.Deserialize(Mk2Protocol.EChannel.NetworkUdp, null, rest, out rest);
            Assert.Equal(new byte[] { 0x41 }, first.GetValue(Mk2Protocol.DeviceToHostTag.DeviceName));
            var second = Mk2Protocol.DeviceToHostBlock.Deserialize(Mk2Protocol.EChannel.NetworkUdp, null, rest, out rest);
            Assert.Equal(new byte[] { 0x53, 0x4E }, second.GetValue(Mk2Protocol.DeviceToHostTag.DeviceSerialNumber));
            var third = Mk2Protocol.DeviceToHostBlock.Deserialize(Mk2Protocol.EChannel.NetworkUdp, null, rest, out rest);
            Assert.Equal(new byte[0], third.GetValue(Mk2Protocol.DeviceToHostTag.TagInsertOrRemove));
            // The last block ends exactly at the end of the datagram, so nothing is handed back.
            Assert.Null(rest);
        }

        private static byte[] BinConvertHex(string hex)
        {
            return BinConvert.HexToBytes(hex);
        }
    }

    internal static class ByteArrayExtensions
    {
        public static byte[] ReverseBytes(this byte[] a)
        {
            // Array.Reverse works in place, so the caller's array is changed and the same instance
            // is returned.
            Array.Reverse(a);
            return a;
        }
    }
}
