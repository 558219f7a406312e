/*
 * Tests the OSDP layer: the CRC16 and frame round trip in memory, a truncated frame on a real
 * pseudo-terminal, a secure-session handshake through the virtual line, sending to an undeclared
 * address, and a UDP exchange with the simulator that stops answering. The serial test needs gcc,
 * python3 and the csharp shell on the host.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using VeldaNix.LibCs;
using VeldaNix.SmartReader.OSDP;
using Xunit;

namespace VeldaNix.Tests
{
    public class OsdpTests
    {
        [Fact]
        public void Crc16MatchesTheFrameVector()
        {
            byte[] data = BinConvert.HexToBytes("537F0D00046E0080250000");
            // Checks CRC16.Calc over the full 11-byte vector against a fixed expected value.
            Assert.Equal((ushort)0x386E, CRC16.Calc(data, data.Length));
        }

        [Fact]
        public void FrameSerializesAndDeserializes()
        {
            OSDPFrame frame = OSDPFrame.Create(0x7F, 1, OSDP.MFG, new byte[] { 0xF5, 0x65, 0x3F, 0x0E, 0x00, 0x00 });
            byte[] wire = frame.Serialize();
            OSDPFrame back = OSDPFrame.Deserialize(wire);
            Assert.Equal(OSDP.MFG, back.Code);
            Assert.Equal((byte)0x0E, back.MfgCode);
            // Flipping every bit of the last byte corrupts the frame's check value, so Deserialize
            // must return null instead of a frame.
            wire[wire.Length - 1] ^= 0xFF;
            Assert.Null(OSDPFrame.Deserialize(wire));
        }

        // A frame cut short by the line timing out is no frame. The line is a pseudo-terminal that
        // python opens; csharp reads it with the pty shim (README) and python then writes 10 of the
        // 12 bytes the header declares.
        [Fact]
        public void SerialFrameCutShortIsNull()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string shim = Path.Combine(Path.GetTempPath(), "osdp-tests-ptyfix.so");
            // Builds the pty shim that the script preloads into the csharp process; the build must
            // finish before python starts.
            Process.Start("gcc", "-shared -fPIC -o " + shim + " \"" + Path.Combine(bin, "..", "..", "stubs", "ptyfix", "ptyfix.c") + "\" -ldl").WaitForExit();
            string script = Path.Combine(Path.GetTempPath(), "osdp-tests-line.py");
            // The script waits for csharp's first output line (the Open result) before writing, so
            // the bytes arrive only after the port is open. After that, only the null check is
            // left on stdout.
            File.WriteAllText(script, @"import os, pty, subprocess, sys
m, s = pty.openpty()
read = 'var c = new VeldaNix.SmartReader.OSDP.OSDPCommSerial(""' + os.ttyname(s) + '"", 9600); print(c.Open()); print(c.ReceiveFrame(1000) == null);'
p = subprocess.Popen(['csharp', '-r:' + os.path.join(sys.argv[1], 'VeldaNix.LibCs.dll'), '-r:' + os.path.join(sys.argv[1], 'VeldaNix.SmartReader.OSDP.dll'), '-e', read],
                     env=dict(os.environ, LD_PRELOAD=sys.argv[2]), stdout=subprocess.PIPE, text=True)
p.stdout.readline()
os.write(m, bytes.fromhex('53800C00054000000000'))
print(p.communicate()[0])
");
            var info = new ProcessStartInfo("python3", "\"" + script + "\" \"" + bin + "\" \"" + shim + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal("True", output.Trim());
            }
        }

        // The first CHLNG goes unanswered (no device on the line yet): the handshake starts again.
        [Fact]
        public void SecureSessionOpensAfterAnUnansweredChallenge()
        {
            byte[] key = BinConvert.HexToBytes("303132333435363738393A3B3C3D3E3F");
            var comm = new OSDPCommVirtual();
            var cp = new OSDPControlPanel(comm);
            cp.SetKey(0, key, false);
            cp.DeclarePeripheralDevice(0, null, true);
            cp.RequestSecureSession(0, 0);
            // One step with no device present must leave LastReceivedFrame null.
            cp.SingleStep(0);
            Assert.Null(cp.GetPeripheralDeviceAt(0).LastReceivedFrame);
            var pd = new OSDPVirtualPeripheralDevice(0, BinConvert.HexToBytes("00068E0000000000"));
            pd.SetKey(0, key);
            comm.AddVirtualPeripheralDevice(pd);
            // The device is attached only now. The loop allows up to four steps to complete the
            // restarted handshake and stops as soon as the session is secure.
            for (int i = 0; i < 4 && !cp.InSecureSession(0); i++)
                cp.SingleStep(0);
            Assert.True(cp.InSecureSession(0));
        }

        [Fact]
        public void CommandToAnUndeclaredAddressIsSent()
        {
            var cp = new OSDPControlPanel(new OSDPCommVirtual());
            // No DeclarePeripheralDevice call comes first, yet both commands to 0x7F must report
            // success.
            Assert.True(cp.SendId(0x7F));
            Assert.True(cp.WriteRegister(0x7F, 0x0C, new byte[] { 0x05 }));
        }

        // The simulator answers discovery, POLL and one test, then stays silent.
        [Fact]
        public void TestWithoutReplyTimesOutAndFails()
        {
            // The test listens on 1030 and the simulator is given 1029; after three answers Serve
            // returns.
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1030)))
            {
                var simulator = new Thread(() => OsdpSimulator.Program.Serve(udp, 1029, 3));
                simulator.Start();
                var comm = new OSDPCommUDP();
                comm.Open();
                try
                {
                    var cp = new OSDPControlPanel(comm);
                    cp.Discovery(0, 0);
                    cp.SingleStep(0);
                    Assert.True(cp.GetPeripheralDeviceAt(0).TestUplink(4));
                    // The simulator thread must finish within 10 seconds, so no answer can reach
                    // the second test.
                    Assert.True(simulator.Join(10000));
                    // Run in a task so that a TestUplink that never returns fails at the 5-second
                    // wait instead of hanging the run. It must return false.
                    var again = Task.Run(() => cp.GetPeripheralDeviceAt(0).TestUplink(4));
                    Assert.True(again.Wait(5000));
                    Assert.False(again.Result);
                }
                finally
                {
                    comm.Close();
                }
            }
        }
    }
}
