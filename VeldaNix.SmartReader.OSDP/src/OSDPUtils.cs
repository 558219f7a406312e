/*
 * Provides a little-endian word reader and self-contained tests for the OSDP secure channel.
 * SecureChannelTest1 drives two OSDPSecureChannel objects, one per role, through the handshake,
 * passing each payload through OSDPFrame serialization and back. SecureChannelTest2 runs the
 * handshake through a control panel and the in-memory virtual device. The TestWithSimulator
 * routines talk to an external simulator over OSDPCommUDP, and the third does so inside a secure
 * session. Every test reports failure by throwing.
 */
using VeldaNix.LibCs;
using System;

namespace VeldaNix.SmartReader.OSDP
{
    public static class OSDPUtils
    {
        /// <summary>
        /// Reads the low byte first: bytes 34 12 at the offset give 0x1234. The buffer must hold
        /// offset + 1.
        /// </summary>
        public static ushort GetW(byte[] buffer, int offset)
        {
            int value = buffer[offset + 1];
            value <<= 8;
            value |= buffer[offset];

            return (ushort)value;
        }

        /// <summary>
        /// Each message is framed, serialized and deserialized before the peer handles it, so the
        /// test also checks that secure-block framing keeps the payload intact. Commands go to
        /// address 0 and replies carry address 128. The sequence number advances once per
        /// command-reply pair.
        /// </summary>
        public static void SecureChannelTest1()
        {
            Logger.Info("Running OSDP Secure Channel test 1");

            byte[] key = BinConvert.HexToBytes("303132333435363738393A3B3C3D3E3F");
            byte[] ClientID = BinConvert.HexToBytes("00068E0000000000");

            OSDPSecureChannel cp = new OSDPSecureChannel(OSDPSecureChannel.SecureChannelRole.Controller);
            OSDPSecureChannel pd = new OSDPSecureChannel(OSDPSecureChannel.SecureChannelRole.Device);

            byte[] buffer = cp.GetCHLNG();
            Logger.Debug("CP>PD CHLNG  " + BinConvert.ToHex(buffer));

            OSDPFrame frame = new OSDPFrame();
            frame.Address = 0;
            frame.Sequence = 1;
            frame.Code = OSDP.CHLNG;
            frame.HasSecureBlock = true;
            frame.SecBlockType = 0x11;
            // The virtual device reads SecBlockData[0] of a challenge as its key index, here 0.
            frame.SecBlockData = new byte[1];
            frame.IsCiphered = false;
            frame.HasCmac = false;
            frame.Data = buffer;
            byte[] out_buffer = frame.Serialize();
            Logger.Debug("  >          " + BinConvert.ToHex(out_buffer));
            frame = OSDPFrame.Deserialize(out_buffer);
            buffer = frame.Data;
            Logger.Debug("  >          " + BinConvert.ToHex(buffer));
            pd.HandleCHLNG(buffer);

            // The device stores the key and derives its session keys here. The controller must
            // reach the same keys from the same key and nonces.
            buffer = pd.GetCCRYPT(ClientID, key);
            Logger.Debug("CP<PD CCRYPT " + BinConvert.ToHex(buffer));

            frame = new OSDPFrame();
            frame.Address = 128;
            frame.Sequence = 1;
            frame.Code = OSDP.CCRYPT;
            frame.HasSecureBlock = true;
            frame.SecBlockType = 0x12;
            frame.SecBlockData = new byte[1];
            frame.IsCiphered = false;
            frame.HasCmac = false;
            frame.Data = buffer;
            out_buffer = frame.Serialize();
            Logger.Debug("  <          " + BinConvert.ToHex(out_buffer));
            frame = OSDPFrame.Deserialize(out_buffer);
            buffer = frame.Data;
            Logger.Debug("  <          " + BinConvert.ToHex(buffer));

            byte[] client_id_bak;
            // A false return means the controller's recomputed client cryptogram differs from the
            // device's.
            if (!cp.HandleCCRYPT(buffer, key, false, out client_id_bak))
                throw new Exception("HandleCCRYPT returned false");

            buffer = cp.GetSCRYPT();
            Logger.Debug("CP>PD SCRYPT " + BinConvert.ToHex(buffer));

            frame = new OSDPFrame();
            frame.Address = 0;
            frame.Sequence = 2;
            frame.Code = OSDP.SCRYPT;
            frame.HasSecureBlock = true;
            frame.SecBlockType = 0x13;
            frame.SecBlockData = new byte[1];
            frame.IsCiphered = false;
            frame.HasCmac = false;
            frame.Data = buffer;
            out_buffer = frame.Serialize();
            Logger.Debug("  >          " + BinConvert.ToHex(out_buffer));
            frame = OSDPFrame.Deserialize(out_buffer);
            buffer = frame.Data;
            Logger.Debug("  >          " + BinConvert.ToHex(buffer));

            if (!pd.HandleSCRYPT(buffer))
                throw new Exception("HandleSCRYPT returned false");

            buffer = pd.GetRMACI();
            Logger.Debug("CP<PD RMAC   " + BinConvert.ToHex(buffer));

            frame = new OSDPFrame();
            frame.Address = 128;
            frame.Sequence = 2;
            frame.Code = OSDP.RMAC_I;
            frame.HasSecureBlock = true;
            frame.SecBlockType = 0x14;
            // Matches the SecBlockData of the virtual device's RMAC_I reply.
            frame.SecBlockData = new byte[] { 0x01 };
            frame.IsCiphered = false;
            frame.HasCmac = false;
            frame.Data = buffer;
            out_buffer = frame.Serialize();
            Logger.Debug("  <          " + BinConvert.ToHex(out_buffer));
            frame = OSDPFrame.Deserialize(out_buffer);
            buffer = frame.Data;
            Logger.Debug("  <          " + BinConvert.ToHex(buffer));

            if (!cp.HandleRMACI(buffer))
                throw new Exception("HandleRMAC returned false");

            // Ok!
            Logger.Info("OSDP Secure Channel test 1 is OK");
        }

        /// <summary>
        /// Connects a control panel and the virtual device by passing buffers directly. Both use
        /// address 0 and hold the same key at index 0, because the device looks up its key by the
        /// index in the challenge and throws on frames for other addresses.
        /// </summary>
        public static void SecureChannelTest2()
        {
            Logger.Info("Running OSDP Secure Channel test 2");

            byte[] key = BinConvert.HexToBytes("303132333435363738393A3B3C3D3E3F");
            byte[] ClientID = BinConvert.HexToBytes("00068E0000000000");

            OSDPControlPanel cp = new OSDPControlPanel();
            cp.SetKey(0, key, false);
            cp.DeclarePeripheralDevice(0, null, false);
            cp.RequestSecureSession(0, 0);

            OSDPVirtualPeripheralDevice pd = new OSDPVirtualPeripheralDevice(0, ClientID);
            pd.SetKey(0, key);

            // Each round takes one downlink from the panel, gives it to the device and feeds the
            // answer back. Rounds repeat until the panel reports the session as established.
            while (!cp.InSecureSession(0))
            {
                Logger.Debug("---");
                byte[] downlink = cp.GetNextDownlinkBuffer(0);
                Logger.Debug("< " + BinConvert.ToHex(downlink));
                byte[] uplink = pd.Exchange(downlink);
                Logger.Debug("> " + BinConvert.ToHex(uplink));
                cp.HandleUplinkBuffer(uplink);
            }

            // Then 128 rounds run on the session. The virtual device answers secure polls with
            // payloads growing from 0 to 127 bytes, so ciphered replies of many lengths are
            // exercised when the panel is polling.
            for (int i = 0; i < 128; i++)
            {
                Logger.Debug("---");
                byte[] downlink = cp.GetNextDownlinkBuffer(0);
                Logger.Debug("< " + BinConvert.ToHex(downlink));
                byte[] uplink = pd.Exchange(downlink);
                Logger.Debug("> " + BinConvert.ToHex(uplink));
                cp.HandleUplinkBuffer(uplink);
            }

            // Ok!
            Logger.Info("OSDP Secure Channel test 2 is OK");

        }

        /// <summary>
        /// Runs the uplink, downlink and exchange tests at one length, which is 128 when the
        /// argument is negative. The finally block closes the link even when a test throws.
        /// </summary>
        public static void TestWithSimulator1(int TestLength = -1)
        {
            if (TestLength < 0)
                TestLength = 128;

            OSDPCommUDP comm = new OSDPCommUDP();
            comm.Open();

            try
            {
                OSDPControlPanel cp = new OSDPControlPanel(comm);

                cp.Discovery(0, 0);
                cp.SingleStep(0); // POLL
                if (!cp.GetPeripheralDeviceAt(0).TestUplink(TestLength))
                    throw new Exception("TestWithSimulator1 failed on TestUplink " + TestLength);

                if (!cp.GetPeripheralDeviceAt(0).TestDownlink(TestLength))
                    throw new Exception("TestWithSimulator1 failed on TestDownlink " + TestLength);

                if (!cp.GetPeripheralDeviceAt(0).TestExchange(TestLength, -1))
                    throw new Exception("TestWithSimulator1 failed on TestExchange " + TestLength);
            }
            finally
            {
                comm.Close();
            }
        }

        /// <summary>
        /// Sweeps every length from 0 to MaxTestLength - 1, which defaults to 256 when negative, in
        /// each direction. It stops at the first failing length, which the exception names.
        /// </summary>
        public static void TestWithSimulator2(int MaxTestLength = -1)
        {
            if (MaxTestLength < 0)
                MaxTestLength = 256;

            OSDPCommUDP comm = new OSDPCommUDP();
            comm.Open();

            OSDPControlPanel cp = new OSDPControlPanel(comm);

            cp.Discovery(0, 0);
            cp.SingleStep(0); // POLL

            for (int i = 0; i < MaxTestLength; i++)
                if (!cp.GetPeripheralDeviceAt(0).TestDownlink(i))
                    throw new Exception("TestWithSimulator2 failed on TestDownlink " + i);

            for (int i = 0; i < MaxTestLength; i++)
                if (!cp.GetPeripheralDeviceAt(0).TestUplink(i))
                    throw new Exception("TestWithSimulator2 failed on TestUplink " + i);

            for (int i = 0; i < MaxTestLength; i++)
                if (!cp.GetPeripheralDeviceAt(0).TestExchange(i, -1))
                    throw new Exception("TestWithSimulator2 failed on TestExchange " + i);
        }

        /// <summary>
        /// Runs the same sweeps inside a secure session, with a default maximum of 238.
        /// UseTestRandoms is static, so while it is set every OSDPSecureChannel in the process uses
        /// the fixed nonces; it is cleared at the end.
        /// </summary>
        public static void TestWithSimulator3(int MaxTestLength = -1)
        {
            if (MaxTestLength < 0)
                MaxTestLength = 238;

            OSDPSecureChannel.UseTestRandoms = true;

            OSDPCommUDP comm = new OSDPCommUDP();
            comm.Open();

            OSDPControlPanel cp = new OSDPControlPanel(comm);

            byte[] key = BinConvert.HexToBytes("303132333435363738393A3B3C3D3E3F");
            cp.SetKey(0, key, false);

            cp.Discovery(0, 0);
            cp.SingleStep(0); // POLL
            // The session is requested after the first POLL. The following single steps walk the
            // handshake in the CHLNG, CCRYPT, SCRYPT, RMAC order that SecureChannelTest1 shows.
            cp.RequestSecureSession(0, 0);
            cp.SingleStep(0); // CHLNG
            cp.SingleStep(0); // CCRYPT
            cp.SingleStep(0); // SCRYPT
            cp.SingleStep(0); // RMAC
            cp.SingleStep(0); // POLL(Secure)
            cp.SingleStep(0);
            cp.RequestDeviceDetails(0);
            cp.SingleStep(0); // REQDEVINFO(Secure)
            cp.SingleStep(0);
            cp.SingleStep(0);

            for (int i = 0; i < MaxTestLength; i++)
                if (!cp.GetPeripheralDeviceAt(0).TestDownlink(i))
                    throw new Exception("TestWithSimulator3 failed on TestDownlink(Secure) " + i);

            for (int i = 0; i < MaxTestLength; i++)
                if (!cp.GetPeripheralDeviceAt(0).TestUplink(i))
                    throw new Exception("TestWithSimulator3 failed on TestUplink(Secure) " + i);

            for (int i = 0; i < MaxTestLength; i++)
                if (!cp.GetPeripheralDeviceAt(0).TestExchange(i, -1))
                    throw new Exception("TestWithSimulator3 failed on TestExchange(Secure) " + i);

            cp.SingleStep(0);

            OSDPSecureChannel.UseTestRandoms = false;
        }
    }
}
