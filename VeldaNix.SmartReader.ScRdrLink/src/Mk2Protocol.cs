/*
 * Defines the block, flag and tag codes of a framed reader protocol and converts tags between
 * names and numbers. GetHostToDeviceTagValue matches a command name against HostToDeviceTag. The
 * two name methods turn a raw tag into a readable name, folding tags above 0x0100 onto their high
 * byte plus an index. Every member is static or a nested enum, so nothing is shared between calls.
 */
using System;
using System.Linq;

namespace VeldaNix.SmartReader.ScRdrLink
{
    public class Mk2Protocol
    {
        public enum EChannel
        {
            Serial,
            NetworkTcp,
            NetworkUdp
        }

        /// <summary>
        /// Mask 0x70 covers bits 4 to 6, which hold every value here except DeviceToHost;
        /// DeviceToHost sits alone in bit 7.
        /// </summary>
        public enum BlockType : byte
        {
            I = 0x00,
            I_Chaining = 0x10,
            I_S = 0x20,
            I_S_Chaining = 0x30,
            Helo = 0x40,
            Helo_OK = 0x50,
            Helo_Auth = 0x70,
            Mask = 0x70,
            DeviceToHost = 0x80
        }

        /// <summary>
        /// Each flag is a single bit, so several can be ORed into one byte, e.g.
        /// HasMacAddress|HasChecksum = 0x05.
        /// </summary>
        public enum BlockFlag : byte
        {
            HasMacAddress = 0x01,
            HasSequence = 0x02,
            HasChecksum = 0x04
        }

        public enum DeviceToHostTag : ushort
        {
            DeviceName = 0x0001,
            DeviceCapabilities = 0x0002,
            DeviceSerialNumber = 0x0003,
            ReaderSequenceDone = 0x000A,
            Tampers = 0x002F,
            ReaderHeadName = 0x8100,
            PinEntered = 0xA000,
            TagRead = 0xB000,
            TagInsertOrRemove = 0xB100,
            InputChange = 0xC000
        }

        public enum HostToDeviceTag : ushort
        {
            GetGlobalStatus = 0x0000,
            GetDeviceName = 0x0001,
            GetDeviceCapabilities = 0x0002,
            GetDeviceSerialNumber = 0x0003,
            ReadInputs = 0x0004,
            RepeatReaderEvent = 0x0009,
            SetRuntimeMode = 0x000A,
            Reset = 0x000B,
            WriteConfig = 0x000C,
            AlterConfig = 0x000D,

            /// <summary>
            /// Tags from here on have a zero low byte; GetHostToDeviceTagName treats the low byte
            /// of a raw tag as an index into them, e.g. 0x9002 gives "SetOutput#2".
            /// </summary>
            SetOutput = 0x9000,
            ClearOutput = 0xA000,
            SetLeds = 0xD000,
            SetBuzzer = 0xD100,
        }

        public static bool GetHostToDeviceTagValue(string strT, out HostToDeviceTag T)
        {
            strT = strT.ToUpper();
            // Both sides are upper-cased before comparing, so "setleds" finds SetLeds.
            foreach (HostToDeviceTag t in Enum.GetValues(typeof(HostToDeviceTag)).Cast<HostToDeviceTag>().ToList<HostToDeviceTag>())
            {
                if (t.ToString().ToUpper() == strT)
                {
                    T = t;
                    return true;
                }
            }
            // With no match the out value falls back to GetGlobalStatus (0x0000), which is also a
            // real tag, so only the return value tells success from failure.
            T = HostToDeviceTag.GetGlobalStatus;
            return false;
        }

        /// <summary>
        /// Values above 0x0100 keep only the high byte for the lookup and add the low byte as an
        /// index. For example, 0xD003 gives "SetLeds#3". Exactly 0x0100 is not masked.
        /// </summary>
        public static string GetHostToDeviceTagName(ushort T)
        {
            ushort baseTag;
            if (T > 0x0100)
                baseTag = (ushort)(T & 0xFF00);
            else
                baseTag = T;
            try
            {
                string name = ((HostToDeviceTag)baseTag).ToString();
                // Enum.ToString returns the digits of a value with no name, so a numeric result
                // marks an undefined tag and falls through to "Unknown". For example, 0x0005 gives
                // "5", and 0x0150 masks to 0x0100, which is undefined.
                if (!int.TryParse(name, out int _))
                {
                    if (T > 0x0100)
                        return string.Format("{0}#{1}", name, T & 0xFF);
                    return name;
                }
            }
            catch
            {
            }
            return "Unknown";
        }

        /// <summary>
        /// Same folding as GetHostToDeviceTagName but against DeviceToHostTag: 0xB102 gives
        /// "TagRead#2", 0x002F gives "Tampers", 0xB200 gives "Unknown".
        /// </summary>
        public static string GetDeviceToHostTagName(ushort T)
        {
            ushort baseTag;
            if (T > 0x0100)
                baseTag = (ushort)(T & 0xFF00);
            else
                baseTag = T;
            try
            {
                string name = ((DeviceToHostTag)baseTag).ToString();
                if (!int.TryParse(name, out int _))
                {
                    if (T > 0x0100)
                        return string.Format("{0}#{1}", name, T & 0xFF);
                    return name;
                }
            }
            catch
            {
            }
            return "Unknown";
        }
    }
}
