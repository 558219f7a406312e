// Stand-in for a SmartReader Mk2 network reader, the device that smartreader-udp-send talks to and
// whose blocks smartreader-udp-listen prints. It listens on a UDP port (default 3998, on
// 127.0.0.1), parses each command block with the Mk2Link library's own Mk2Protocol, and sends its
// reply blocks (DeviceToHost, with its MAC address) to the sender's address on the host port
// (default 3997):
//   mono bin/mk2-reader-simulator.exe [PORT [HOSTPORT [MAC]]]
// A block with another MAC address is ignored; a block without one is answered. The replies are
// the stand-in's own choice (the code does not say what a reader answers):
//   GetDeviceName / GetDeviceCapabilities / GetDeviceSerialNumber -> DeviceName / DeviceCapabilities /
//     DeviceSerialNumber with the reader's name, capabilities and serial number;
//   ReadInputs -> one InputChange#N per input with its state;
//   any other command (SetRuntimeMode, SetBuzzer, ...) stores its DATA under its tag and is
//     acknowledged with ReaderSequenceDone = the tag (2 bytes);
//   GetGlobalStatus -> every stored setting under its tag (SetRuntimeMode starts at 00).
// A reply carries the command's sequence when it had one (else the reader's own counter) and a
// checksum when the command had one.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using VeldaNix.LibCs;
using VeldaNix.SmartReader.Mk2Link;

namespace Mk2ReaderSimulator
{
    public class Program
    {
        public ulong MacAddress = 0x001122334455;
        public string Name = "Mk2 stand-in";
        public byte[] Capabilities = new byte[] { 0x01 };
        public string SerialNumber = "SN0001";
        public byte[] Inputs = new byte[] { 0x00, 0x01 };
        public Dictionary<ushort, byte[]> Settings = new Dictionary<ushort, byte[]>
        {
            { (ushort)Mk2Protocol.HostToDeviceTag.SetRuntimeMode, new byte[] { 0x00 } }
        };
        private ulong sequence = 0;

        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : Mk2NetworkUdp.DefaultDevicePort;
            int hostPort = args.Length > 1 ? int.Parse(args[1]) : Mk2NetworkUdp.DefaultHostPort;
            Program reader = new Program();
            if (args.Length > 2)
                reader.MacAddress = Convert.ToUInt64(args[2], 16);
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port)))
            {
                Console.WriteLine("Mk2 reader stand-in MAC={0:X012} on UDP {1}, replying to {2}", reader.MacAddress, port, hostPort);
                reader.Serve(udp, hostPort, -1);
            }
            return 0;
        }

        /// <summary>
        /// Answers datagrams until count of them have been received (for ever when count is negative).
        /// </summary>
        public void Serve(UdpClient udp, int hostPort, int count)
        {
            for (int n = 0; count < 0 || n < count; n++)
            {
                IPEndPoint from = null;
                byte[] rx = udp.Receive(ref from);
                while (rx != null && rx.Length > 0)
                {
                    var query = Mk2Protocol.DeviceToHostBlock.Deserialize(Mk2Protocol.EChannel.NetworkUdp, from, rx, out rx);
                    if (query == null || (query.HasMacAddress && query.MacAddress != MacAddress))
                        continue;
                    byte[] reply = Answer(query).Serialize();
                    Console.WriteLine("{0} > {1}", BinConvert.ToHex(reply), hostPort);
                    udp.Send(reply, reply.Length, new IPEndPoint(from.Address, hostPort));
                }
            }
        }

        private Mk2Protocol.HostToDeviceBlock Answer(Mk2Protocol.DeviceToHostBlock query)
        {
            var reply = new Mk2Protocol.HostToDeviceBlock((byte)Mk2Protocol.BlockType.DeviceToHost);
            reply.SetMacAddress(MacAddress);
            reply.SetSequence(BitConverterBE(query.HasSequence ? query.Sequence : ++sequence));
            reply.SendChecksum = query.HasChecksum;
            foreach (var piece in query.DataPieces)
            {
                switch ((Mk2Protocol.HostToDeviceTag)piece.Key)
                {
                    case Mk2Protocol.HostToDeviceTag.GetGlobalStatus:
                        foreach (var setting in Settings)
                            Put(reply, setting.Key, setting.Value);
                        break;
                    case Mk2Protocol.HostToDeviceTag.GetDeviceName:
                        Put(reply, (ushort)Mk2Protocol.DeviceToHostTag.DeviceName, Encoding.ASCII.GetBytes(Name));
                        break;
                    case Mk2Protocol.HostToDeviceTag.GetDeviceCapabilities:
                        Put(reply, (ushort)Mk2Protocol.DeviceToHostTag.DeviceCapabilities, Capabilities);
                        break;
                    case Mk2Protocol.HostToDeviceTag.GetDeviceSerialNumber:
                        Put(reply, (ushort)Mk2Protocol.DeviceToHostTag.DeviceSerialNumber, Encoding.ASCII.GetBytes(SerialNumber));
                        break;
                    case Mk2Protocol.HostToDeviceTag.ReadInputs:
                        for (int i = 0; i < Inputs.Length; i++)
                            Put(reply, (ushort)((ushort)Mk2Protocol.DeviceToHostTag.InputChange | i), new byte[] { Inputs[i] });
                        break;
                    default:
                        Settings[piece.Key] = piece.Value;
                        Put(reply, (ushort)Mk2Protocol.DeviceToHostTag.ReaderSequenceDone, new byte[] { (byte)(piece.Key >> 8), (byte)piece.Key });
                        break;
                }
            }
            return reply;
        }

        private static void Put(Mk2Protocol.HostToDeviceBlock reply, ushort tag, byte[] value)
        {
            reply.SetValue((Mk2Protocol.HostToDeviceTag)tag, value);
        }

        private static byte[] BitConverterBE(ulong value)
        {
            byte[] result = new byte[8];
            for (int i = 7; i >= 0; i--, value >>= 8)
                result[i] = (byte)value;
            return result;
        }
    }
}
