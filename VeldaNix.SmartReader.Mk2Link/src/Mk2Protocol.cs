/*
 * Defines the frame format shared by both directions. A frame is a length byte counting the whole
 * frame, a type byte whose low three bits flag an optional 6-byte MAC address, an optional 8-byte
 * sequence and a trailing 4-byte CRC, and a payload of tag-length-value entries. HostToDeviceBlock
 * builds that payload from DataPieces and serializes it. DeviceToHostBlock checks and strips CRC,
 * MAC and sequence, decodes the entries, and returns any bytes beyond the frame for the next
 * parse. It also holds the CRC, AES and MAC primitives and plain framing used by the secure device
 * link, and tag/name lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;

using VeldaNix.LibCs;

namespace VeldaNix.SmartReader.Mk2Link
{
    public class Mk2Protocol
    {
        #region Host-to-device definitions

        /// <summary>
        /// The type byte carries the block kind in bits 4–6 (Mask), the direction in bit 7 and the
        /// BlockFlag bits in bits 0–2.
        /// </summary>
        public enum BlockType : byte
        {
            I = 0,
            I_Chaining = 0x10,
            I_S = 0x20,
            I_S_Chaining = 0x30,
            Helo = 0x40,
            Helo_OK = 0x50,
            Helo_Auth = 0x70,
            Mask = 0x70,
            DeviceToHost = 0x80
        };

        /// <summary>
        /// Bits ORed into the type byte by Serialize and cleared from it again by DeserializeEx.
        /// </summary>
        public enum BlockFlag : byte
        {
            HasMacAddress = 0x01,
            HasSequence = 0x02,
            HasChecksum = 0x04,
        }

        public enum HostToDeviceTag : ushort
        {
            /* 0x0000 : base tags for the Device/Host communication */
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
            /// These tags carry an index in their low byte, filled in by SetValue(T, Index, V).
            /// </summary>
            SetOutput = 0x9000,
            ClearOutput = 0xA000,
            SetLeds = 0xD000,
            SetBuzzer = 0xD100
        }

        #endregion

        #region Host-to-device abstract Block class

        /// <summary>
        /// Common storage for both directions: the raw type byte, the encoded payload and the
        /// decoded tag-to-value map.
        /// </summary>
        public abstract class ProtocolBlock
        {

            public byte Type { get; protected set; }
            public byte[] Payload { get; protected set; }
            public Dictionary<ushort, byte[]> DataPieces { get; protected set; }

            protected ProtocolBlock()
            {
                DataPieces = new Dictionary<ushort, byte[]>();
            }

            /// <summary>
            /// Linear search of DataPieces; returns null when the tag is absent and also when it
            /// was stored with a null value.
            /// </summary>
            public byte[] GetValue(ushort T)
            {
                foreach (var item in DataPieces)
                    if (item.Key == T)
                        return item.Value;
                return null;
            }
        }

        #endregion

        #region Host-to-device Block class

        public class HostToDeviceBlock : ProtocolBlock
        {
            /* Frame metadata */
            public ulong MacAddress { get; private set; }
            public ulong Sequence { get; private set; }
            public bool SendMacAddress = false;
            public bool SendSequence = false;
            public bool SendChecksum = false;

            public HostToDeviceBlock(BlockType Type)
            {
                this.Type = (byte)Type;
            }

            public HostToDeviceBlock(byte Type)
            {
                this.Type = Type;
            }

            /// <summary>
            /// Reads the first six bytes big-endian, so {01,02,03,04,05,06} gives 0x010203040506; a
            /// shorter array throws IndexOutOfRangeException.
            /// </summary>
            public void SetMacAddress(byte[] MacAddress)
            {
                this.MacAddress = 0;
                for (int i = 0; i < 6; i++)
                {
                    this.MacAddress <<= 8;
                    this.MacAddress |= (ulong)MacAddress[i];
                }
                SendMacAddress = true;
            }

            public void SetMacAddress(ulong MacAddress)
            {
                this.MacAddress = MacAddress;
                SendMacAddress = true;
            }

            /// <summary>
            /// Reads the first eight bytes big-endian; a shorter array throws.
            /// </summary>
            public void SetSequence(byte[] Sequence)
            {
                this.Sequence = 0;
                for (int i = 0; i < 8; i++)
                {
                    this.Sequence <<= 8;
                    this.Sequence |= (ulong)Sequence[i];
                }
                SendSequence = true;
            }

            public byte[] GetValue(DeviceToHostTag T)
            {
                return GetValue((ushort)T);
            }

            /// <summary>
            /// Setting an existing tag replaces its value; the payload is rebuilt at once, so an
            /// oversized value throws OverflowException here.
            /// </summary>
            public void SetValue(HostToDeviceTag T, byte[] V)
            {
                DataPieces[(ushort)T] = V;
                UpdateData();
            }

            /// <summary>
            /// Keeps the tag's high byte and puts the index in the low byte: SetLeds (0xD000) with
            /// index 2 is stored as 0xD002.
            /// </summary>
            public void SetValue(HostToDeviceTag T, byte Index, byte[] V)
            {
                ushort tag = ((ushort)T);
                tag &= 0xFF00;
                tag |= Index;
                DataPieces[tag] = V;
                UpdateData();
            }

            /// <summary>
            /// Rebuilds Payload from DataPieces. A tag 0x000A with a 1-byte value takes 3 bytes,
            /// and tag 0xD002 with a 3-byte value takes 6. The limit of 254 keeps the payload plus
            /// the two header bytes inside one length byte.
            /// </summary>
            protected void UpdateData()
            {
                int size = 0;

                foreach (var item in DataPieces)
                {
                    // Tags with a non-zero high byte take two bytes on the wire, other tags one
                    // byte; each entry adds one length byte.
                    if ((item.Key & 0xFF00) != 0)
                        size += 3;
                    else
                        size += 2;
                    if (item.Value != null)
                        size += item.Value.Length;
                }

                if (size >= 254)
                    throw new OverflowException("HostToDeviceMessage is too long");

                Payload = new byte[size];

                int offset = 0;
                foreach (var item in DataPieces)
                {
                    if ((item.Key & 0xFF00) != 0)
                    {
                        Payload[offset++] = (byte)((item.Key >> 8) & 0xFF);
                        Payload[offset++] = (byte)(item.Key & 0xFF);
                    }
                    else
                        Payload[offset++] = (byte)(item.Key & 0xFF);
                    // An entry whose value is null writes the tag and a zero length byte.
                    Payload[offset++] = (byte)((item.Value != null) ? item.Value.Length : 0);
                    if (item.Value != null)
                    {
                        Array.Copy(item.Value, 0, Payload, offset, item.Value.Length);
                        offset += item.Value.Length;
                    }
                }
            }

            /// <summary>
            /// Writes length, type, MAC (6 bytes, big-endian), sequence (8 bytes, big-endian),
            /// payload and CRC, in that order. A 3-byte payload with MAC and checksum gives 2+3+6+4
            /// = 15, stored in the first byte.
            /// </summary>
            public byte[] Serialize()
            {
                UpdateData();

                int frame_size = 1 + 1 + Payload.Length;
                if (SendMacAddress)
                    frame_size += 6;
                if (SendSequence)
                    frame_size += 8;
                if (SendChecksum)
                    frame_size += 4;

                if (frame_size >= 256)
                    throw new OverflowException("HostToDeviceMessage is too long");

                byte[] serial_buffer = new byte[frame_size];

                serial_buffer[0] = (byte)frame_size;
                serial_buffer[1] = this.Type;

                Logger.Debug("Creating frame, type={0:X02}, length={1:X02}", Type, frame_size);

                uint o = 2;

                if (SendMacAddress)
                {
                    serial_buffer[1] |= (byte)BlockFlag.HasMacAddress;

                    Logger.Debug("\tAdding MacAddress={0:X012}", MacAddress);

                    ulong buffer;

                    buffer = MacAddress;
                    for (int i = 0; i < 6; i++)
                    {
                        serial_buffer[o + 5 - i] = (byte)(buffer & 0xFF);
                        buffer >>= 8;
                    }

                    o += 6;
                }

                if (SendSequence)
                {
                    serial_buffer[1] |= (byte)BlockFlag.HasSequence;

                    Logger.Debug("\tAdding Sequence={0:X016}", Sequence);

                    ulong buffer;

                    buffer = Sequence;
                    for (int i = 0; i < 8; i++)
                    {
                        serial_buffer[o + 7 - i] = (byte)(buffer & 0xFF);
                        buffer >>= 8;
                    }

                    o += 8;
                }

                if ((Payload != null) && (Payload.Length > 0))
                {
                    Logger.Debug("\tAdding Payload={0}", BinConvert.ToHex(Payload));
                    Array.Copy(Payload, 0, serial_buffer, o, Payload.Length);
                    o += (uint)Payload.Length;
                }

                if (SendChecksum)
                {
                    // The flag is ORed in before the CRC is computed, so the checksum covers the
                    // final type byte.
                    serial_buffer[1] |= (byte)BlockFlag.HasChecksum;

                    byte[] crc = new byte[4];
                    // The CRC covers every byte from the length byte through the payload and is
                    // appended low byte first.
                    ComputeCrc32(serial_buffer, o, ref crc);
                    Logger.Debug("\tAdding checksum={0}", BinConvert.ToHex(crc));

                    for (int i = 0; i < 4; i++)
                    {
                        serial_buffer[o++] = crc[i];
                    }
                }

                return serial_buffer;
            }
        }

        #endregion

        #region Device-to-host definitions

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

        #endregion

        #region Reader-to-host Block class

        public enum EChannel { Serial, NetworkTcp, NetworkUdp }

        public class DeviceToHostBlock : ProtocolBlock
        {
            /// <summary>
            /// Creates a block stamped with the receive time and source, then parses the first
            /// frame in Buffer into it; returns null when that frame is rejected.
            /// </summary>
            public static DeviceToHostBlock Deserialize(EChannel Channel, IPEndPoint From, byte[] Buffer, out byte[] Remaining)
            {
                DeviceToHostBlock result = new DeviceToHostBlock(Channel, From);
                return DeserializeEx(ref result, Buffer, out Remaining);
            }

            private DeviceToHostBlock(EChannel Channel, IPEndPoint From)
            {
                When = DateTime.Now;
                this.Channel = Channel;
                this.From = From;
            }

            /* Which channel this block was received from? */
            public EChannel Channel { get; private set; }
            public IPEndPoint From { get; private set; }

            /* Frame metadata */
            public bool HasChecksum { get; private set; }
            public bool HasSequence { get; private set; }
            public bool HasMacAddress { get; private set; }
            public bool IsEmpty { get; private set; }
            public bool IsDuplicate { get; private set; }
            public ushort FirstTag { get; private set; }
            public ulong MacAddress { get; private set; }
            public ulong Sequence { get; private set; }
            public DateTime When { get; private set; }

            public byte[] GetValue(DeviceToHostTag T)
            {
                return GetValue((ushort)T);
            }

            /// <summary>
            /// Keeps one history entry per MAC. A block with the same sequence as that entry is
            /// marked duplicate and not stored. A block with any other sequence, higher or lower,
            /// replaces the entry. Blocks without both MAC and sequence are neither checked nor
            /// stored.
            /// </summary>
            internal void DuplicateAnalysis(ref List<DeviceToHostBlock> history)
            {
                if (!HasMacAddress || !HasSequence) return;

                for (int i=0; i<history.Count; i++)
                {
                    /* Is this Mac item in the history? */
                    if (MacAddress == history[i].MacAddress)
                    {
                        if (Sequence == history[i].Sequence)
                        {
                            IsDuplicate = true;
                            return;
                        }

                        /* New reply, update history */
                        history[i] = this;
                        return;
                    }
                }

                /* Mac address is new, add it immediatly */
                history.Add(this);
            }

            /// <summary>
            /// Tags whose first byte has bit 7 set take a second byte, so B0 03 02 xx yy decodes as
            /// tag 0xB003 with a 2-byte value. A truncated entry stops decoding and keeps the
            /// entries before it. A repeated tag keeps its last value. FirstTag stays 0 and IsEmpty
            /// stays true when no complete entry is found.
            /// </summary>
            internal void DecodeTLVs()
            {
                IsEmpty = true;

                bool first = true;

                int i = 0;
                while (i < Payload.Length)
                {
                    ushort tag = Payload[i++];
                    if (i >= Payload.Length) return;

                    if ((tag & 0x80) != 0)
                    {
                        tag <<= 8;
                        tag |= Payload[i++];
                        if (i >= Payload.Length) return;
                    }

                    byte L = Payload[i++];
                    if (i + L > Payload.Length) return;

                    byte[] V = new byte[L];
                    if (L > 0) Array.Copy(Payload, i, V, 0, L);
                    i += L;

                    DataPieces[tag] = V;

                    if (first)
                    {
                        FirstTag = tag;
                        first = false;
                    }

                    IsEmpty = false;
                }
            }

            private static DeviceToHostBlock DeserializeEx(ref DeviceToHostBlock result, byte[] Buffer, out byte[] Remaining)
            {
                Remaining = null;

                /* Check length */
                if ((Buffer == null) || (Buffer.Length < 2))
                {
                    Logger.Debug("Incoming message is too short");
                    return null;
                }
                // L counts the whole frame including its two header bytes, so values below 2 are
                // malformed. A value beyond the buffer means the frame is incomplete, and no
                // Remaining is returned.
                int L = Buffer[0];
                if (L < 2)
                {
                    Logger.Debug("Incoming message is truncated or malformed");
                    return null;
                }
                if (L > Buffer.Length)
                {
                    Logger.Debug("Incoming message is truncated or malformed");
                    return null;
                }

                /* Extract Remaining from Buffer */
                if (L < Buffer.Length)
                    Remaining = BinUtils.Copy(Buffer, L, 0);

                /* Parse frame header */
                result.Type = Buffer[1];
                // From here on Remaining is already set, so a frame rejected below still lets the
                // caller parse the bytes that follow it.
                result.Payload = (L == 2) ? new byte[0] : BinUtils.Copy(Buffer, 2, L - 2);

                /* Parse and check CRC */
                if ((result.Type & (byte)BlockFlag.HasChecksum) != 0)
                {
                    result.HasChecksum = true;
                    // The CRC sits at the end, so it is checked and stripped first. Requiring 4
                    // payload bytes also keeps the size passed to ComputeCrc32 at least 2.
                    if (result.Payload.Length < 4)
                    {
                        Logger.Debug("Incoming message is truncated or malformed (CRC)");
                        return null;
                    }

                    byte[] rx_crc = BinUtils.Copy(result.Payload, result.Payload.Length - 4, 4);
                    byte[] re_crc = new byte[4];
                    // The CRC covers the first L−4 bytes of the frame; for L = 20 it covers bytes
                    // 0–15 and is compared with bytes 16–19.
                    ComputeCrc32(Buffer, (uint)(2 + result.Payload.Length - 4), ref re_crc);

                    if (!BinUtils.Equals(re_crc, rx_crc))
                    {
                        Logger.Debug("Wrong CRC ({0}!={1})", BinConvert.ToHex(re_crc), BinConvert.ToHex(rx_crc));
                        return null;
                    }

                    // Each flag is cleared once handled, so a type of 0x87 becomes 0x83, then
                    // 0x82, then 0x80 after the sequence.
                    result.Type &= 0xFF - (byte)BlockFlag.HasChecksum;
                    result.Payload = (result.Payload.Length == 4) ? new byte[0] : BinUtils.Copy(result.Payload, 0, result.Payload.Length - 4);
                }

                /* Parse MAC address */
                if ((result.Type & (byte)BlockFlag.HasMacAddress) != 0)
                {
                    result.HasMacAddress = true;
                    if (result.Payload.Length < 6)
                    {
                        Logger.Debug("Incoming message is truncated or malformed (MAC Address)");
                        return null;
                    }

                    // MAC comes before the sequence in the payload, matching the order Serialize
                    // writes them.
                    byte[] buffer = BinUtils.Copy(result.Payload, 0, 6);

                    result.MacAddress = 0;
                    for (int i = 0; i < 6; i++)
                    {
                        result.MacAddress <<= 8;
                        result.MacAddress |= (ulong)buffer[i];
                    }

                    result.Type &= 0xFF - (byte)BlockFlag.HasMacAddress;
                    result.Payload = BinUtils.Copy(result.Payload, 6, result.Payload.Length - 6);
                }

                /* Parse sequence */
                if ((result.Type & (byte)BlockFlag.HasSequence) != 0)
                {
                    result.HasSequence = true;
                    if (result.Payload.Length < 8)
                    {
                        Logger.Debug("Incoming message is truncated or malformed (Sequence)");
                        return null;
                    }

                    byte[] buffer = BinUtils.Copy(result.Payload, 0, 8);

                    result.Sequence = 0;
                    for (int i = 0; i < 8; i++)
                    {
                        result.Sequence <<= 8;
                        result.Sequence |= (ulong)buffer[i];
                    }

                    result.Type &= 0xFF - (byte)BlockFlag.HasSequence;
                    result.Payload = BinUtils.Copy(result.Payload, 8, result.Payload.Length - 8);
                }

                /* Decode TLVs in payload */
                result.DecodeTLVs();

                return result;
            }
        }

        #endregion

        #region Protocol integrity/security primitives

        /* DESFire CRC32 */
        private static void UpdateDesfireCrc32(byte ch, ref uint pdwCrc)
        {
            // Bitwise, least-significant-bit-first update with the reflected polynomial
            // 0xEDB88320.
            pdwCrc ^= ch;

            for (byte i = 0; i < 8; i++)
            {
                if ((pdwCrc & 0x01) != 0)
                {
                    pdwCrc >>= 1;
                    pdwCrc ^= 0xEDB88320;
                }
                else
                {
                    pdwCrc >>= 1;
                }
            }
        }

        /// <summary>
        /// Starts from 0xFFFFFFFF and applies no final inversion, so the result is the bitwise
        /// complement of the common CRC-32. The do-while always reads at least one byte: size must
        /// be between 1 and the buffer length, because 0 would wrap to uint.MaxValue. When crc is
        /// not null, the value is also written into it low byte first.
        /// </summary>
        internal static uint ComputeCrc32(byte[] buffer, uint size, ref byte[] crc)
        {
            uint pdwCrc32 = 0xFFFFFFFF;
            int offset = 0;

            do
            {
                UpdateDesfireCrc32(buffer[offset++], ref pdwCrc32);
            } while (--size != 0);

            if (crc != null)
            {
                crc[0] = (byte)(pdwCrc32 & 0xFF);
                crc[1] = (byte)((pdwCrc32 >> 8) & 0xFF);
                crc[2] = (byte)((pdwCrc32 >> 16) & 0xFF);
                crc[3] = (byte)((pdwCrc32 >> 24) & 0xFF);
            }

            return pdwCrc32;
        }

        /* AES-128 CBC, zero padding */
        internal static byte[] AESCipher(byte[] PlainText, byte[] key, byte[] iv)
        {
            AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider();
            aesAlg.BlockSize = 128;
            aesAlg.Key = key;
            aesAlg.IV = iv;
            aesAlg.Padding = PaddingMode.Zeros;
            aesAlg.Mode = CipherMode.CBC;

            // Every caller here passes whole 16-byte blocks, so zero padding adds nothing and the
            // output has the input's length. The key's length selects the AES key size.
            var encryptor = aesAlg.CreateEncryptor(key, iv);
            var encrypted = encryptor.TransformFinalBlock(PlainText, 0, PlainText.Length);

            return encrypted;
        }

        /// <summary>
        /// Mirror of AESCipher with the same mode, padding and key/IV handling.
        /// </summary>
        internal static byte[] AESDecipher(byte[] CypherText, byte[] key, byte[] iv)
        {
            AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider();
            aesAlg.BlockSize = 128;
            aesAlg.Key = key;
            aesAlg.IV = iv;
            aesAlg.Padding = PaddingMode.Zeros;
            aesAlg.Mode = CipherMode.CBC;

            var decryptor = aesAlg.CreateDecryptor(key, iv);
            var decrypted = decryptor.TransformFinalBlock(CypherText, 0, CypherText.Length);

            return decrypted;
        }

        /* CMAC AES helpers */
        internal static byte[] RotateLeftBit(byte[] entry)
        {
            if (entry == null) return null;

            byte[] outval = new byte[entry.Length];

            for (int i = 0; i < entry.Length; i++)
            {
                outval[i] = (byte)((entry[i] << 1) & 0xFF);
                if (i == (entry.Length - 1))
                {
                    if ((entry[0] & 0x80) == 0x80)
                        outval[i] |= 1;
                }
                else
                {
                    if ((entry[i + 1] & 0x80) == 0x80)
                        outval[i] |= 1;
                }
            }

            return outval;
        }

        /// <summary>
        /// Returns an 8-byte MAC, or null when the key is missing or not 16 bytes long.
        /// </summary>
        internal static byte[] CalculateCMAC(byte type, byte[] payload, byte[] key, uint seq)
        {
            if (key == null) return null;
            if (key.Length != 16) return null;

            byte len;
            if (payload == null)
                len = 0;
            else
                len = (byte)payload.Length;

            /* Prepare the header */
            byte[] header = new byte[8];
            // The header holds the sequence big-endian, then type and length, then their one's
            // complements.
            header[0] = (byte)((seq >> 24) & 0xFF);
            header[1] = (byte)((seq >> 16) & 0xFF);
            header[2] = (byte)((seq >> 8) & 0xFF);
            header[3] = (byte)(seq & 0xFF);
            header[4] = type;
            header[5] = len;
            header[6] = (byte)(0xFF ^ type);
            header[7] = (byte)(0xFF ^ len);

            /* Prepare the local buffer for CMAC calculations, padded to the block size */
            int total = len + header.Length;
            // An empty payload gives 8 header bytes, padded to 16 as the header, 0x80 and seven
            // zeros. An 8-byte payload already fills 16 bytes and gets no 0x80 marker.
            if (total % 16 > 0)
                total = (total / 16 + 1) * 16;

            byte[] local = new byte[total];
            int o = 0;
            for (int i = 0; i < header.Length; i++) local[o++] = header[i];
            for (int i = 0; i < len; i++) local[o++] = payload[i];
            if ((len + header.Length) % 16 > 0)
            {
                local[o++] = 0x80;
                for (int i = o; i < local.Length; i++) local[i] = 0;
            }

            byte[] iv = new byte[16];

            // AES-CBC with a zero IV; the last cipher block depends on every input block.
            byte[] ciphertext = AESCipher(local, key, iv);

            byte[] lastBlock = new byte[16];

            for (int i = 0; i < 16; i++)
                lastBlock[i] = ciphertext[ciphertext.Length - 16 + i];

            // The MAC is the eight even-indexed bytes (0, 2, …, 14) of that last block.
            byte[] output = new byte[8];
            output[0] = lastBlock[0];
            output[1] = lastBlock[2];
            output[2] = lastBlock[4];
            output[3] = lastBlock[6];
            output[4] = lastBlock[8];
            output[5] = lastBlock[10];
            output[6] = lastBlock[12];
            output[7] = lastBlock[14];

            return output;
        }

        #endregion

        #region Protocol Send helpers

        /// <summary>
        /// Builds a plain frame with no flags or CRC. The payload must stay at or below 253 bytes
        /// for the length byte to hold payload plus 2; a null payload gives the 2-byte frame.
        /// </summary>
        public static byte[] CreateFrame(byte type, byte[] payload)
        {
            if (payload == null)
                payload = new byte[0];

            byte[] frame = new byte[payload.Length + 2];

            frame[0] = (byte)(payload.Length + 2);
            frame[1] = type;

            Array.Copy(payload, 0, frame, 2, payload.Length);

            return frame;
        }

        /// <summary>
        /// Same layout as CreateFrame; encryption and MAC are already inside the payload it is
        /// given.
        /// </summary>
        public static byte[] CreateFrameSecure(byte type, byte[] payload)
        {
            if (payload == null)
                payload = new byte[0];

            byte[] frame = new byte[payload.Length + 2];

            frame[0] = (byte)(payload.Length + 2);
            frame[1] = type;

            Array.Copy(payload, 0, frame, 2, payload.Length);

            return frame;
        }

        #endregion

        #region Tag-value helpers

        /// <summary>
        /// Case-insensitive match against the enum names, so "setleds" gives SetLeds. On no match
        /// it yields GetGlobalStatus and false, and a null string throws.
        /// </summary>
        public static bool GetHostToDeviceTagValue(string strT, out HostToDeviceTag T)
        {
            strT = strT.ToUpper();

            List<HostToDeviceTag> list = Enum.GetValues(typeof(HostToDeviceTag)).Cast<HostToDeviceTag>().ToList<HostToDeviceTag>();
            foreach (HostToDeviceTag tag in list)
            {
                if (tag.ToString().ToUpper() == strT)
                {
                    T = tag;
                    return true;
                }
            }

            T = HostToDeviceTag.GetGlobalStatus;
            return false;
        }

        /// <summary>
        /// Tags above 0x0100 are looked up by their high byte and shown with the low byte as an
        /// index, so 0xD002 gives "SetLeds#2". An undefined value formats as digits, which TryParse
        /// accepts, so 0x0005 gives "Unknown".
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
                int v;
                if (!int.TryParse(name, out v))
                {
                    if (T > 0x0100)
                        return string.Format("{0}#{1}", name, T & 0xFF);
                    return name;
                }
            }
            catch { }
            return "Unknown";
        }

        /// <summary>
        /// Same lookup for device-to-host tags: 0xB003 gives "TagRead#3", and 0x8100 gives
        /// "ReaderHeadName#0" because it lies above 0x0100.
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
                int v;
                if (!int.TryParse(name, out v))
                {
                    if (T > 0x0100)
                        return string.Format("{0}#{1}", name, T & 0xFF);
                    return name;
                }
            }
            catch { }
            return "Unknown";
        }

        #endregion
    }
}
