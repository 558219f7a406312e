/*
 * Drives a reader over a direct PC/SC channel, sending control commands to read and write device
 * registers and to reset the device. The constructor only creates the channel. Connect opens it,
 * sends two setup commands and queries the USB VID/PID, version and serial number, from which
 * GetDeviceUsbInfos picks a Family. That family then decides which register set, SAM support and
 * soft reset the reader offers. Register and reset methods connect first whenever the connected
 * flag is false.
 */
using System;
using System.Collections.Generic;
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;
using VeldaNix.PCSC;

namespace MultiConf.Classes
{
    public class ReaderPcsc : Reader
    {
        private SCardChannel channel = null;
        /// <summary>
        /// Stays null until the first Connect, then holds vid, pid, version and serno keys; a
        /// failed query stores an empty string for its keys.
        /// </summary>
        private Dictionary<string, string> deviceInfo = null;
        /// <summary>
        /// Never reset to Unknown, so a reconnect that does not classify the device keeps the value
        /// found earlier.
        /// </summary>
        private Family deviceFamily = Family.Unknown;
        /// <summary>
        /// True between a successful Connect and a Disconnect or SoftReset; register calls check it
        /// to decide whether to connect first.
        /// </summary>
        private bool connected = false;

        public enum Family
        {
            Unknown,
            /// <summary>
            /// Assigned when the VID/PID did not classify the device but a version string was read.
            /// </summary>
            SpringProxMaybe,
            SpringProx,
            SpringCore,
        }

        public ReaderPcsc(string name)
        {
            readerPort = name;
            channel = new SCardChannel(name);
        }

        /// <summary>
        /// Closes the channel directly, without the closing commands Disconnect sends and whatever
        /// the connected flag says.
        /// </summary>
        ~ReaderPcsc()
        {
            channel.Disconnect();
        }

        public override bool Connect()
        {
            Logger.Trace("(connect)");
            channel.ProtocolAsString = "DIRECT";

            // On failure connected stays false, so the next register or reset call tries again.
            if (!channel.Connect())
                return false;

            channel.Control(new CardBuffer("581E01010000"));
            channel.Control(new CardBuffer("581C0100"));

            // Runs before connected is set and before any family check, because it fills
            // deviceInfo and deviceFamily.
            GetDeviceUsbInfos();

            connected = true;

            return true;
        }

        public override SCardChannel GetSCardChannel()
        {
            return channel;
        }

        public override void Disconnect()
        {
            Logger.Trace("(disconnect)");

            // The closing commands are sent only over a channel Connect opened; the flag is
            // cleared either way.
            if (connected)
            {
                channel.Control(new CardBuffer("581E02020000"));
                channel.Control(new CardBuffer("581C0200"));
                channel.Disconnect();
            }

            connected = false;
        }

        public override bool SupportsSoftReset()
        {
            switch (deviceFamily)
            {
                case Family.SpringProx:
                    // GetVersion packs major.minor as (major << 8) | minor, so "2.0" gives 0x200
                    // and passes, while "1.80" gives 0x150 and fails.
                    return GetVersion() >= 0x180;
                case Family.SpringCore:
                    return true;
            }

            return false;
        }

        public override bool SupportsUsbReset()
        {
            return false;
        }

        public override bool UsbReset()
        {
            // Needs deviceInfo from an earlier Connect; serno may be empty if its query failed.
            // The call's outcome is not checked, and true is returned once it comes back.
            setupapi.ResetDevice(deviceInfo["pid"], deviceInfo["vid"], deviceInfo["serno"]);

            return true;
        }

        public override bool SoftReset()
        {
            if (!connected)
            {
                if (!Connect())
                    return false;
            }

            Logger.Trace("SoftReset...");

            CardBuffer answer = null;

            // Only SpringProx and SpringCore have a reset command; for any other family nothing is
            // sent and answer stays null.
            switch (deviceFamily)
            {
                case Family.SpringProx:
                    answer = channel.Control(new CardBuffer("9FDEADDEAD"));
                    break;
                case Family.SpringCore:
                    answer = channel.Control(new CardBuffer("8E"));
                    break;
            }

            // The channel is closed, so the next register call connects again.
            channel.Disconnect();
            connected = false;

            // A null answer, from a family with no reset command or a null reply, counts as
            // success; the channel was closed above in every case.
            if (answer == null)
                return true;

            if (answer != null && answer.Length >= 1 && answer[0] == 0)
                return true;

            return false;
        }

        void GetDeviceUsbInfos()
        {
            // Rebuilt on every Connect, so values from an earlier device are dropped.
            deviceInfo = new Dictionary<string, string>();
            CardBuffer answer;

            // Each of the three queries treats a first reply byte of 0 as success and reads the
            // rest of the reply as text.
            answer = channel.Control(new CardBuffer("582004"));

            if (answer != null && answer.Length >= 1 && answer.GetByte(0) == 0)
            {
                string vidpid = new string(answer.GetChars(1));
                Logger.Info("Device VID+PID={0}", vidpid);
                deviceInfo.Add("vid", vidpid.Substring(0, 4));
                deviceInfo.Add("pid", vidpid.Substring(4, 4));

                // The first 8 hex characters become 4 bytes: VID high, VID low, PID high, PID low;
                // byte 3 is the PID low byte, e.g. "1C34A161" gives 1C 34 A1 61.
                byte[] vidpidBytes = BinConvert.HexToBytes(vidpid.Substring(0, 8));
                // For example, "1C34A191" gives byte 3 = 0x91 and the family SpringProx; any other
                // VID leaves the family unchanged.
                if ((vidpidBytes[0] == 0x1C) && (vidpidBytes[1] == 0x34))
                {
                    // NFC Reader - VID=1C34, PID=xx61
                    // => SpringCore model = Any Contactless
                    if (vidpidBytes[3] == 0x61)
                    {
                        deviceFamily = Family.SpringCore;
                    }
                    // NFC Reader - VID=1C34, PID=xx71, xx91, xxA1
                    // => SpringProx family
                    else if ((vidpidBytes[3] == 0x71) || (vidpidBytes[3] == 0x91) || (vidpidBytes[3] == 0xA1))
                    {
                        deviceFamily = Family.SpringProx;
                    }
                }
            }

            else
            {
                Logger.Warning("USB device info empty");
                deviceInfo.Add("vid", "");
                deviceInfo.Add("pid", "");
            }

            // Runs after the VID/PID check, so the SpringProxMaybe fallback below applies only
            // when that check assigned no family.
            answer = channel.Control(new CardBuffer("582005"));

            if (answer != null && answer.Length >= 1 && answer.GetByte(0) == 0)
            {
                string version = new string(answer.GetChars(1));
                deviceInfo.Add("version", version);
                if (deviceFamily == Family.Unknown)
                {
                    // Proxcards and mifares only, family can be MP or MMODE
                    deviceFamily = Family.SpringProxMaybe;
                }
                // GetVersion reads the version key added just above.
                Logger.Info("Device version={0} -> {1:X04}", version, GetVersion());
            }

            else
            {
                deviceInfo.Add("version", "");
            }

            answer = channel.Control(new CardBuffer("582003"));

            if (answer != null && answer.Length >= 1 && answer.GetByte(0) == 0)
            {
                string serno = new string(answer.GetChars(1));
                Logger.Info("Device serial number={0}", serno);
                deviceInfo.Add("serno", serno);
            }

            else
            {
                deviceInfo.Add("serno", "");
            }
        }

        public override ushort GetVersion()
        {
            ushort version = 0;

            try
            {
                // Only the first two dot-separated parts count, each masked to 8 bits: "1.2.3"
                // gives 0x0102 and "1.300" gives 0x012C. A part that does not parse becomes 0, and
                // the catch absorbs a null deviceInfo or missing key, leaving 0.
                string[] parts = deviceInfo["version"].Split('.');
                if (parts.Length >= 2)
                {
                    int major, minor;
                    int.TryParse(parts[0], out major);
                    int.TryParse(parts[1], out minor);
                    version = (ushort)(((major & 0xFF) << 8) | ((minor & 0xFF)));
                }
            }
            catch
            {
            }

            return version;
        }

        public override bool HasRegister1()
        {
            // SpringProxMaybe counts here, so register 1 is offered even when the family came only
            // from the version fallback.
            return deviceFamily == Family.SpringProx || deviceFamily == Family.SpringProxMaybe;
        }

        public override bool HasRegister2()
        {
            return deviceFamily == Family.SpringCore;
        }

        public override bool HasSamAv()
        {
            return deviceFamily == Family.SpringCore;
        }

        public override bool WriteRegister1(byte register, byte[] value)
        {
            if (!connected)
            {
                if (!Connect())
                    return false;
            }

            // The command is the prefix, then the register as hex, then the value bytes as hex,
            // sent as one control buffer.
            string cmd = "580D" + BinConvert.ToHex(register) + BinConvert.ToHex(value);

            CardBuffer answer = channel.Control(new CardBuffer(cmd));
            // A write succeeds only on a single-byte reply of 0; any extra bytes count as failure.
            if (answer == null || answer.Length != 1 || answer[0] != 0)
            {
                return false;
            }

            return true;
        }

        public override bool WriteRegister2(UInt16 register, byte[] value)
        {
            if (!connected)
            {
                if (!Connect())
                    return false;
            }

            string cmd = "5882" + BinConvert.ToHex(register) + BinConvert.ToHex(value);

            CardBuffer answer = channel.Control(new CardBuffer(cmd));
            if (answer == null || answer.Length != 1 || answer[0] != 0)
            {
                return false;
            }

            return true;
        }

        public override bool EraseRegister1(byte register)
        {
            // Erasing is a write with a null value, so it uses the same command prefix and success
            // check as WriteRegister1.
            return WriteRegister1(register, null);
        }

        public override bool EraseRegister2(UInt16 register)
        {
            return WriteRegister2(register, null);
        }

        public override bool ReadRegister1(byte register, out byte[] value)
        {
            value = null;

            if (!connected)
            {
                if (!Connect())
                    return false;
            }

            string cmd = "580E" + BinConvert.ToHex(register);

            CardBuffer answer = channel.Control(new CardBuffer(cmd));
            // Unlike a write, a read accepts any reply length as long as the first byte is 0.
            if (answer == null || answer.Length < 1 || answer[0] != 0)
            {
                return false;
            }

            // The value is the reply without its leading status byte.
            value = answer.GetBytes(1, answer.Length - 1);

            return true;
        }

        public override bool ReadRegister2(UInt16 register, out byte[] value)
        {
            value = null;

            if (!connected)
            {
                if (!Connect())
                    return false;
            }

            // Same flow as ReadRegister1, with its own prefix and the 16-bit register in the
            // command.
            string cmd = "5881" + BinConvert.ToHex(register);

            CardBuffer answer = channel.Control(new CardBuffer(cmd));
            if (answer == null || answer.Length < 1 || answer[0] != 0)
            {
                return false;
            }

            value = answer.GetBytes(1, answer.Length - 1);

            return true;
        }
    }
}
