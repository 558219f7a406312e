// Stand-in for the outside OSDP peripheral device simulator that osdp-tool's --test-sim1/2/3 talk
// to over UDP: it listens on 127.0.0.1:1030 and answers to 127.0.0.1:1029 (both can be changed on
// the command line). The device itself is the OSDP library's own OSDPVirtualPeripheralDevice at
// address 0, with key 0 = 303132333435363738393A3B3C3D3E3F, and the MFG test reply added below; a
// POLL with sequence 0 starts a fresh device, as a real one resets its session then.
using System;
using System.Net;
using System.Net.Sockets;
using VeldaNix.LibCs;
using VeldaNix.SmartReader.OSDP;

namespace OsdpSimulator
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int listenPort = args.Length > 0 ? int.Parse(args[0]) : 1030;
            int replyPort = args.Length > 1 ? int.Parse(args[1]) : 1029;
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, listenPort)))
            {
                Console.WriteLine("OSDP simulator on UDP {0}, replying to {1}", listenPort, replyPort);
                Serve(udp, replyPort, -1);
            }
            return 0;
        }

        /// <summary>
        /// Answers frames until count of them have been received (for ever when count is negative).
        /// </summary>
        public static void Serve(UdpClient udp, int replyPort, int count)
        {
            IPEndPoint reply = new IPEndPoint(IPAddress.Loopback, replyPort);
            OSDPVirtualPeripheralDevice device = null;
            for (int n = 0; count < 0 || n < count; n++)
            {
                IPEndPoint from = null;
                byte[] downlink = udp.Receive(ref from);
                OSDPFrame frame = OSDPFrame.Deserialize(downlink);
                if (frame == null || frame.Address != 0)
                    continue;
                if (device == null || (frame.Code == OSDP.POLL && frame.Sequence == 0))
                {
                    device = new OSDPVirtualPeripheralDevice(0, BinConvert.HexToBytes("00068E0000000000"));
                    device.SetKey(0, BinConvert.HexToBytes("303132333435363738393A3B3C3D3E3F"));
                }
                OSDPFrame uplink = device.Exchange(frame);
                if (uplink == null)
                    continue;
                // The library's virtual device NAKs manufacturer commands; the MFG test is answered
                // here, with as many bytes as it asks for, as the outside simulator does.
                if (BinUtils.Equals(frame.MfgOui, OSDP.OUI) && frame.MfgCode == OSDP.MFG_TEST && frame.MfgData.Length >= 2)
                {
                    int length = frame.MfgData[0] | (frame.MfgData[1] << 8);
                    uplink.Code = OSDP.MFGREP;
                    uplink.Data = OSDPFrame.CreateMfg(0, OSDP.MFGREP, OSDP.OUI, OSDP.MFG_TEST, new byte[length]).Data;
                    if (uplink.HasCmac)
                    {
                        uplink.AddSecBlock(0x18);
                        uplink.IsCiphered = true;
                    }
                }
                byte[] buffer = uplink.Serialize();
                udp.Send(buffer, buffer.Length, reply);
            }
        }
    }
}
