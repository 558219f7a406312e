/*
 * Builds and parses single OSDP frames: the factory methods and setters fill in the address,
 * control flags, optional security block, code and payload. Serialize lays these out as bytes,
 * followed by a CMAC and then a CRC16 or additive checksum. Deserialize checks a received buffer
 * and rebuilds the fields. Ciphering and MAC work go to an OSDPSecureChannel, through the
 * SecureChannel field when sending and through ValidateCMACAndDecipher when receiving. A received
 * ciphered frame keeps its ciphertext in Data until ValidateCMACAndDecipher replaces it, and
 * ComputeFrameLength and ComputeDataLength must stay in step with the byte layout used by
 * Serialize and Deserialize.
 */
using System;

using VeldaNix.LibCs;

namespace VeldaNix.SmartReader.OSDP
{
	public class OSDPFrame
	{
		private const ushort SOM = 0;
		private const ushort ADDR = 1;
		private const ushort LEN_LSB = 2;
		private const ushort LEN_MSB = 3;
		private const ushort CTRL = 4;
		private const ushort SEC_SIZE = 2;
		private const ushort SEC_BLK_LEN = 5;
		private const ushort SEC_BLK_TYPE = 6;
		private const ushort MAC_SIZE = 4;

		private const ushort CMND_REPLY = 5;
		private const ushort DATA = 6;

		/// <summary>
		/// Gates only the Logger.Debug calls in Deserialize.
		/// </summary>
		public static bool Debug = true;
		/// <summary>
		/// Read when each frame's use_crc16 field is initialised, so changing it affects only
		/// frames created afterwards.
		/// </summary>
		public static bool DefaultUseCrc16 = true;

		private bool is_reply;
		private byte address;

		private bool has_sec_blk;
		private byte sequence;

		private byte code;
		private byte sec_blk_type;
		private byte[] sec_blk_data;
		private byte[] data;

		private bool is_ciphered;
		private bool has_cmac;
		private byte[] cmac_entry;
		private byte[] cmac;

		private bool use_crc16 = DefaultUseCrc16;

		/// <summary>
		/// Must be set before Serialize on a frame with IsCiphered or HasCmac, otherwise Serialize
		/// throws.
		/// </summary>
		public OSDPSecureChannel SecureChannel;

		internal OSDPFrame()
		{}

		/// <summary>
		/// Takes the checksum mode and sequence number from a raw control byte. The security-block
		/// bit of Control is not read here, so a security block has to be added with AddSecBlock.
		/// </summary>
		public static OSDPFrame CreateEx(byte Address, byte Control, byte Code, byte[] Data = null)
		{
			OSDPFrame frame = new OSDPFrame();
			frame.Address = Address;

			if ((Control & OSDP.CKSUM_CRC_MASK) != 0)
				frame.use_crc16 = true;
			else
				frame.use_crc16 = false;
			frame.sequence = (byte)(Control & OSDP.SQN_MASK);

			frame.Code = Code;
			frame.Data = Data;

			return frame;
		}

		/// <summary>
		/// use_crc16 keeps the value DefaultUseCrc16 had at construction.
		/// </summary>
		public static OSDPFrame Create(byte Address, byte Sequence, byte Code, byte[] Data = null)
		{
			OSDPFrame frame = new OSDPFrame();
			frame.Address = Address;
			frame.Sequence = Sequence;
			frame.Code = Code;
			frame.Data = Data;

			return frame;
		}

		public static OSDPFrame Create(byte Address, byte Code, byte[] Data = null)
		{
			return Create(Address, 0, Code, Data);
		}

		/// <summary>
		/// The payload is laid out as Oui, then SubCode, then Data. With a 3-byte Oui, one subcode
		/// and two data bytes, the payload is 6 bytes long. MfgOui, MfgCode and MfgData read it
		/// back assuming a 3-byte OUI.
		/// </summary>
		public static OSDPFrame CreateMfg(byte Address, byte Sequence, byte Code, byte[] Oui, byte SubCode, byte[] Data = null)
		{
			int len = Oui.Length + 1;
			if (Data != null)
				len += Data.Length;

			byte[] data = new byte[len];
			Array.Copy(Oui, 0, data, 0, Oui.Length);
			data[Oui.Length] = SubCode;
			if (Data != null)
				Array.Copy(Data, 0, data, Oui.Length + 1, Data.Length);

			return Create(Address, Sequence, Code, data);
		}

		public static OSDPFrame CreateMfg(byte Address, byte Code, byte[] Oui, byte SubCode, byte[] Data = null)
		{
			return CreateMfg(Address, 0, Code, Oui, SubCode, Data);
		}

		public byte Address
		{
			get
			{
				return (byte)(address & OSDP.ADDR_MASK);
			}
			// Keeps only the address bits. If the reply flag is set in value, the frame becomes a
			// reply, but an address without the flag leaves is_reply as it was.
			set
			{
				address = (byte)(value & OSDP.ADDR_MASK);
				if ((value & OSDP.REPLY_FLAG_ADDR) != 0)
					is_reply = true;
			}
		}

		public bool IsReply
		{
			get
			{
				return is_reply;
			}
			set
			{
				is_reply = value;
			}
		}

		public bool HasSecureBlock
		{
			get
			{
				return has_sec_blk;
			}
			set
			{
				has_sec_blk = value;
			}
		}

		public bool HasCmac
		{
			get
			{
				return has_cmac;
			}
			set
			{
				has_cmac = value;
			}
		}

		public bool IsCiphered
		{
			get
			{
				return is_ciphered;
			}
			set
			{
				is_ciphered = value;
			}
		}

		public bool UseCrc16
		{
			get
			{
				return use_crc16;
			}
			set
			{
				use_crc16 = value;
			}
		}

		/// <summary>
		/// Inverse view of UseCrc16; both read and write the single use_crc16 flag.
		/// </summary>
		public bool UseChecksum
		{
			get
			{
				return !use_crc16;
			}
			set
			{
				use_crc16 = !value;
			}
		}

		public byte Sequence
		{
			get
			{
				return (byte)(sequence & OSDP.SQN_MASK);
			}
			set
			{
				sequence = (byte)(value & OSDP.SQN_MASK);
			}
		}

		/// <summary>
		/// Rebuilt on each read from use_crc16, has_sec_blk and the masked sequence, so it always
		/// reflects the current properties; there is no setter.
		/// </summary>
		public byte Control
		{
			get
			{
				int ctrl = 0;
				if (use_crc16)
					ctrl |= OSDP.CKSUM_CRC_MASK;
				if (has_sec_blk)
					ctrl |= OSDP.SCB_MASK;
				ctrl |= sequence & OSDP.SQN_MASK;

				return (byte)ctrl;
			}
		}

		public byte SecBlockType
		{
			get
			{
				return sec_blk_type;
			}
			set
			{
				sec_blk_type = value;
			}
		}

		public byte[] SecBlockData
		{
			get
			{
				return sec_blk_data;
			}
			set
			{
				sec_blk_data = value;
			}
		}

		/// <summary>
		/// Each overload replaces any earlier security block. Null data gives a block made only of
		/// its length and type bytes.
		/// </summary>
		public void AddSecBlock(byte Type)
		{
			has_sec_blk = true;
			sec_blk_type = Type;
			sec_blk_data = null;
		}

		public void AddSecBlock(byte Type, byte Data)
		{
			has_sec_blk = true;
			sec_blk_type = Type;
			sec_blk_data = new byte[] { Data };
		}

		public void AddSecBlock(byte Type, byte[] Data)
		{
			has_sec_blk = true;
			sec_blk_type = Type;
			sec_blk_data = Data;
		}

		public byte Code
		{
			get
			{
				return code;
			}
			set
			{
				code = value;
			}
		}

		public byte[] Data
		{
			get
			{
				return data;
			}
			set
			{
				data = value;
			}
		}

		/// <summary>
		/// Returns null unless Code is MFG or MFGREP and the payload holds at least the 3 OUI
		/// bytes; the result is a copy.
		/// </summary>
		public byte[] MfgOui
		{
			get
			{
				if (Code != OSDP.MFG && Code != OSDP.MFGREP)
					return null;

				if (data == null || data.Length < 3)
					return null;

				return BinUtils.Copy(data, 0, 3);
			}
		}

		public byte MfgCode
		{
			get
			{
				if (Code != OSDP.MFG && Code != OSDP.MFGREP)
					return 0;

				if (data == null || data.Length < 4)
					return 0;

				return data[3];
			}
		}

		/// <summary>
		/// Everything after the OUI and subcode byte; a payload of exactly 4 bytes gives an empty
		/// array.
		/// </summary>
		public byte[] MfgData
		{
			get
			{
				if (Code != OSDP.MFG && Code != OSDP.MFGREP)
					return null;

				if (data == null || data.Length < 4)
					return null;

				return BinUtils.Copy(data, 4, data.Length - 4);
			}
		}

		/// <summary>
		/// Subtracts the 6 fixed bytes (SOM, address, two length bytes, control and code), then the
		/// checksum (2 for CRC16, 1 otherwise), the whole security block, and 4 for a MAC. For
		/// example, a 13-byte CRC16 frame without a security block carries 13 - 6 - 2 = 5 payload
		/// bytes. A malformed length can make the result negative.
		/// </summary>
		private static int ComputeDataLength(int frameLength, bool useCrc16, int securityBlockLength, bool hasCmac)
		{
			int length = frameLength - 6;

			if (useCrc16)
				length -= 2;
			else
				length -= 1;
			length -= securityBlockLength;

			if (hasCmac)
				length -= 4;

			return length;
		}

		/// <summary>
		/// Mirrors the layout Serialize writes, so the length field and the buffer size are known
		/// before any byte is written.
		/// </summary>
		private int ComputeFrameLength()
		{
			int length = 6;
			if (HasSecureBlock)
			{
				length += 2;
				if (sec_blk_data != null)
					length += sec_blk_data.Length;
			}

			if (data != null)
			{
				int clearDataLen = data.Length;
				if (IsCiphered)
				{
					// Ciphered payloads grow to the next multiple of 16, always by at least one
					// byte: 5 bytes become 16, and 16 become 32. Serialize copies whatever
					// EncipherSend returns into a buffer sized here, so the two lengths must
					// agree.
					clearDataLen += 16 - (clearDataLen % 16);
				}
				length += clearDataLen;
			}

			if (HasCmac)
				length += 4;
			if (UseCrc16)
				length += 2;
			else
				length += 1;

			return length;
		}

		public byte[] Serialize()
		{
			int length = ComputeFrameLength();
			int p = 0;

			/* allocate enough storage for the full frame, then serialize */
			byte[] frame = new byte[length];

			frame[p++] = OSDP.SOM;

			// When is_reply is set, the reply flag is added to the masked address.
			frame[p++] = (byte)(address + (is_reply ? OSDP.REPLY_FLAG_ADDR : 0));

			// The length field is written least significant byte first and counts the whole frame,
			// checksum included.
			frame[p++] = (byte)(length % 256);
			frame[p++] = (byte)(length / 256);

			frame[p++] = Control;

			if (HasSecureBlock)
			{
				// The security block length counts its own length byte and type byte, hence the 2.
				int msgLen = 2;
				if (sec_blk_data != null)
					msgLen += sec_blk_data.Length;

				frame[p++] = (byte)msgLen;
				frame[p++] = sec_blk_type;

				if (sec_blk_data != null)
				{
					Array.Copy(sec_blk_data, 0, frame, p, sec_blk_data.Length);
					p += sec_blk_data.Length;
				}
			}

			frame[p++] = code;

			if (data != null)
			{
				if (IsCiphered)
				{
					if (SecureChannel == null)
						throw new Exception("Can't cipher - no SecureChannel");

					byte[] ciphered = SecureChannel.EncipherSend(data);
					Array.Copy(ciphered, 0, frame, p, ciphered.Length);
					p += ciphered.Length;
				}
				else
				{
					Array.Copy(data, 0, frame, p, data.Length);
					p += data.Length;
				}
			}

			if (HasCmac)
			{
				if (SecureChannel == null)
					throw new Exception("Can't compute CMAC - no SecureChannel");

				// The MAC covers every byte written so far, from SOM through the payload, and only
				// its first 4 bytes go into the frame.
				byte[] mac = SecureChannel.ComputeCMACSend(frame, p);
				Array.Copy(mac, 0, frame, p, 4);
				p += 4;
			}

			if (UseCrc16)
			{
				// The CRC covers everything before it, MAC included, and is stored low byte first.
				ushort crc = CRC16.Calc(frame, p);
				frame[p++] = (byte)(crc & 0xFF);
				frame[p++] = (byte)((crc >> 8) & 0xFF);
			}
			else
			{
				byte cs = 0;
				for (int i = 0; i < p; i++)
					cs = (byte)(cs + frame[i]);
				// Two's complement of the byte sum, so all bytes including the checksum sum to 0
				// modulo 256. For a byte sum of 0x3C, the checksum is 0xC4.
				cs = (byte)(256 - cs);
				frame[p++] = cs;
			}

			return frame;
		}

		/// <summary>
		/// Puts direction and address, sequence, security block, code, payload and the protection
		/// flags on one line for logs.
		/// </summary>
		public override string ToString()
		{
			string str = "";

			/* Reply or not */
			if (is_reply)
				str += "From";
			else
				str += "To  ";
			str += BinConvert.ToHex(Address);

			/* Sequence */
			str += " Seq" + string.Format("{0}", Sequence);

			/* Security Block */
			if (has_sec_blk)
			{
				str += " Sec" + BinConvert.ToHex(sec_blk_type);
				if (sec_blk_data != null && sec_blk_data.Length > 0)
				{
					str += "," + BinConvert.ToHex(sec_blk_data);
				}
			}

			/* Code */
			str += " Code=" + BinConvert.ToHex(Code);

			/* Data */
			if (data != null && data.Length > 0)
			{
				str += " Data=" + BinConvert.ToHex(data);
			}

			str += " ";
			if (is_ciphered)
				str += "Cipher,";
			if (has_cmac)
				str += "CMAC,";
			if (use_crc16)
				str += "CRC16";
			else
				str += "Checksum";

			return str;
		}

		/**
		 * Use the security channel to check the CMAC and decipher the payload
		 * @param secureChannel
		 */
		public bool ValidateCMACAndDecipher(OSDPSecureChannel secureChannel, bool throwExceptionOnError = true)
		{
			/* if present, the CMAC must be valid */
			if (has_cmac)
			{
				// Deserialize is the only code that fills cmac_entry and cmac. They hold the
				// received bytes from SOM through the payload and the 4 received MAC bytes. The
				// CMAC is recomputed over the former, and its first 4 bytes are compared with the
				// latter.
				byte[] cmac_c = secureChannel.ComputeCMACReceive(cmac_entry, cmac_entry.Length);
				cmac_c = BinUtils.Copy(cmac_c, 0, 4);

				if (!BinUtils.Equals(cmac_c, cmac))
				{
					Logger.Trace("Wrong CMAC");
					if (throwExceptionOnError)
						throw new Exception("Wrong CMAC");
					return false;
				}
			}

			/* if the data portion is ciphered, decipher */
			if (is_ciphered)
			{
				// A null result is treated as a padding failure. Data is replaced by the cleartext
				// here, so a second call on the same frame would pass cleartext to
				// DecipherReceive.
				byte[] cleartext = secureChannel.DecipherReceive(data);
				if (cleartext == null)
				{
					Logger.Trace("Decipher error (wrong padding)");
					if (throwExceptionOnError)
						throw new Exception("Decipher error (wrong padding)");
					return false;
				}

				Logger.Debug("Deciphered data: {0}", BinConvert.ToHex(cleartext));

				data = cleartext;
			}

			return true;
		}

		public static OSDPFrame Deserialize(byte[] buffer)
		{
			if (Debug) Logger.Debug("OSDPFrame.Deserialize({0})", BinConvert.ToHex(buffer));
			OSDPFrame frame = new OSDPFrame();

			// The checks run in this order so that, once the buffer length equals the length field
			// and that field is at least 6, reading the control byte at index 4 is in bounds.
			if (buffer.Length < 4)
			{
				if (Debug) Logger.Debug("Too short");
				throw new System.Exception("OSDP frame must nbe at least 4-byte long");
			}

			if (buffer[0] != OSDP.SOM)
			{
				if (Debug) Logger.Debug("1st byte is not SOM");
				throw new System.Exception("OSDP frame must start by OSDP.SOM");
			}

			// The length field sits at offsets 2 and 3, and the buffer must match it exactly,
			// neither shorter nor longer.
			int frameLen = OSDPUtils.GetW(buffer, 2);

			if (buffer.Length < frameLen)
			{
				if (Debug) Logger.Debug("Truncated (expecting {0:X02}{1:X02} aka {2}, got {3})", buffer[2], buffer[3], frameLen, buffer.Length);
				throw new System.Exception("OSDP frame buffer is truncated");
			}

			if (buffer.Length > frameLen)
			{
				if (Debug) Logger.Debug("Too long (expecting {0:X02}{1:X02} aka {2}, got {3})", buffer[2], buffer[3], frameLen, buffer.Length);
				throw new System.Exception("OSDP frame buffer is too long");
			}

			if (frameLen < 6)
			{
				if (Debug) Logger.Debug("Too short (length field is {0})", frameLen);
				throw new System.Exception("OSDP frame is too short");
			}

			if (Debug) Logger.Debug("Constructing frame object...");

			frame.address = (byte)(buffer[1] & OSDP.ADDR_MASK);
			frame.is_reply = ((buffer[1] & OSDP.REPLY_FLAG_ADDR) != 0);

			byte ctrl = buffer[4];
			if ((ctrl & OSDP.CKSUM_CRC_MASK) != 0)
				frame.use_crc16 = true;
			else
				frame.use_crc16 = false;
			frame.sequence = (byte)(ctrl & OSDP.SQN_MASK);

			int p = 5;
			int dataLen;
			if ((ctrl & OSDP.SCB_MASK) != 0)
			{
				frame.has_sec_blk = true;

				if (Debug) Logger.Debug("Security block present");

				// msgLen counts the length and type bytes, so it must be at least 2, and the block
				// must fit in the buffer.
				int msgLen = buffer[p++];
				if (msgLen < 2)
					throw new Exception("OSDP frame security block is invalid");
				if ((p - 1) + msgLen > buffer.Length)
					throw new Exception("OSDP frame security block is invalid");

				frame.sec_blk_type = buffer[p++];
				frame.sec_blk_data = new byte[msgLen - 2];

				for (int i = 0; i < msgLen - 2; i++)
				{
					frame.sec_blk_data[i] = buffer[p++];
				}

				// Security block types 0x15 to 0x18 carry a 4-byte MAC after the payload; of
				// those, 0x17 and 0x18 also have a ciphered payload.
				if (frame.sec_blk_type >= 0x15 && frame.sec_blk_type <= 0x18)
				{
					if (Debug) Logger.Debug("CMAC present");
					frame.has_cmac = true;
				}

				if (frame.sec_blk_type >= 0x17 && frame.sec_blk_type <= 0x18)
				{
					if (Debug) Logger.Debug("Ciphered data");
					frame.is_ciphered = true;
				}

				// The full security block length is subtracted from the payload size, plus 4 more
				// when a MAC is present.
				dataLen = ComputeDataLength(frameLen, frame.use_crc16, msgLen, frame.has_cmac);
			}
			else
			{
				frame.has_sec_blk = false;
				dataLen = ComputeDataLength(frameLen, frame.use_crc16, 0, false);
			}

			// Catches frames whose length field is too small for their header, security block, MAC
			// and checksum. With CRC16 and no security block the minimum is 8 bytes; with a
			// checksum it is 7.
			if (dataLen < 0)
			{
				if (Debug) Logger.Debug("Too short for its content");
				throw new System.Exception("OSDP frame is too short");
			}

			frame.code = buffer[p++];
			if (Debug) Logger.Debug("Code={0:X02}, {1} byte(s) of payload", frame.code, dataLen);

			if (dataLen > 0)
			{
				frame.data = new byte[dataLen];

				Array.Copy(buffer, p, frame.data, 0, dataLen);

				if (Debug) Logger.Debug("Payload: {0}", BinConvert.ToHex(frame.data));

				p += dataLen;
			}
			else
			{
				// An empty payload gives an empty array, not null, so Data is non-null on every
				// parsed frame.
				frame.data = new byte[0];
				if (Debug) Logger.Debug("Payload: (empty)");
			}

			if (frame.has_cmac)
			{
				// Saves the bytes the MAC covers, the same span Serialize passes to
				// ComputeCMACSend, so ValidateCMACAndDecipher can check them later.
				frame.cmac_entry = BinUtils.Copy(buffer, 0, p);

				frame.cmac = new byte[4];
				Array.Copy(buffer, p, frame.cmac, 0, 4);
				p += 4;
			}

			// A wrong CRC or checksum returns null rather than throwing, unlike the structural
			// errors above, so callers must test for null. The MAC itself is not checked here.
			if (frame.use_crc16)
			{
				ushort crc = CRC16.Calc(buffer, p);
				if (buffer[p++] != (byte)(crc & 0xFF) || buffer[p++] != (byte)((crc >> 8) & 0xFF))
				{
					if (Debug) Logger.Debug("Wrong CRC16");
					return null;
				}
			}
			else
			{
				byte cs = 0, expected = 0;
				for (int i = 0; i < p; i++)
					cs = (byte)(cs + buffer[i]);
				expected = (byte)(256 - cs);
				if (buffer[p++] != expected)
				{
					if (Debug) Logger.Debug("Wrong Checksum");
					return null;
				}
			}

			return frame;
		}

		/// <summary>
		/// Serializes four fixed frames, two with CRC16 and two with the checksum, and throws if
		/// any result differs from its expected hex string.
		/// </summary>
		public static void SelfTest()
		{
			Logger.Info("Running OSDPFrame self test");

			OSDPFrame frame = OSDPFrame.CreateEx(127, 0x04, 0x6E, new byte[] { 0x00, 0x80, 0x25, 0x00, 0x00 });
			string hex = BinConvert.ToHex(frame.Serialize());
			if (hex.ToUpper() != "537F0D00046E00802500006E38")
				throw new Exception("OSDP CRC vector 1 failed");

			frame = OSDPFrame.CreateEx(0, 0x04, 0x61, new byte[1]);
			hex = BinConvert.ToHex(frame.Serialize());
			if (hex.ToUpper() != "53000900046100C066")
				throw new Exception("OSDP CRC vector 2 failed");

			frame = OSDPFrame.CreateEx(127, 0, 0x6E, new byte[] { 0x00, 0x80, 0x25, 0x00, 0x00 });
			hex = BinConvert.ToHex(frame.Serialize());
			if (hex.ToUpper() != "537F0C00006E00802500000F")
				throw new Exception("OSDP Checksum vector 1 failed");

			frame = OSDPFrame.CreateEx(0, 0, 0x61, new byte[1]);
			hex = BinConvert.ToHex(frame.Serialize());
			if (hex.ToUpper() != "5300080000610044")
				throw new Exception("OSDP Checksum vector 2 failed");

			Logger.Info("OSDPFrame self test is OK");
		}
	}
}
