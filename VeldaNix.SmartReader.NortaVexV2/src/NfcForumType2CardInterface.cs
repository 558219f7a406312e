using System;

using VeldaNix.LibCs;

namespace VeldaNix.SmartReader.NortaVexV2
{
	/// <summary>
	/// A card following the NFC Forum Type 2 Tag rules, reached through some interface. Block 0
	/// (tagHeader, 16 bytes) ends with the capability container (CC, bytes 12..15: magic 0xE1,
	/// version 1.x, data area size / 8, access); the data area follows it and holds TLV blocks
	/// (0x00 NULL, 0xFD proprietary, 0xFE terminator, others skipped by their length). A length is
	/// one byte, or 0xFF and two bytes (big endian).
	/// </summary>
	public abstract class NfcForumType2CardInterface
	{
		const int CcOffset = 12;
		const byte CcMagic = 0xE1;
		const byte TlvNull = 0x00;
		const byte TlvProprietary = 0xFD;
		const byte TlvTerminator = 0xFE;

		/// <summary>
		/// The interface can't get a nonce from the card, so a constant one is signed instead.
		/// </summary>
		public bool UseFakeNonce { get; protected set; }

		public byte[] UID { get; protected set; }

		/// <summary>
		/// Block 0 of the card as read (null when the card could not be read).
		/// </summary>
		protected byte[] tagHeader;

		public abstract string GetDescription();

		/// <summary>
		/// Writes data at the start of the data area.
		/// </summary>
		protected abstract bool RawWrite(byte[] data, out Interaction interaction);

		/// <summary>
		/// Reads length bytes from the start of the data area.
		/// </summary>
		public abstract byte[] RawRead(uint length, out Interaction interaction);

		/// <summary>
		/// Writes the capability container of a blank card.
		/// </summary>
		public abstract bool Format(out Interaction interaction);

		/// <summary>
		/// True when the CC holds the Type 2 magic and a 1.x version; capacity is then the size of
		/// the data area in bytes.
		/// </summary>
		public bool IsFormatted(out uint capacity)
		{
			capacity = 0;
			if (tagHeader == null || tagHeader[CcOffset] != CcMagic || (tagHeader[CcOffset + 1] >> 4) != 1)
				return false;
			capacity = (uint)tagHeader[CcOffset + 2] * 8;
			return true;
		}

		/// <summary>
		/// True when the CC is blank (all four bytes zero). The capacity is only known once the
		/// card is formatted, so it is given as 0.
		/// </summary>
		public bool IsFormattable(out uint capacity)
		{
			capacity = 0;
			if (tagHeader == null)
				return false;
			for (int i = CcOffset; i < CcOffset + 4; i++)
				if (tagHeader[i] != 0)
					return false;
			return true;
		}

		/// <summary>
		/// True when the card is formatted and its CC grants write access (low nibble of CC byte 3
		/// is 0).
		/// </summary>
		public bool IsWritable()
		{
			uint capacity;
			return IsFormatted(out capacity) && (tagHeader[CcOffset + 3] & 0x0F) == 0;
		}

		/// <summary>
		/// Writes value into the data area as a proprietary TLV followed by a terminator. Fails when
		/// the card is not writable or the TLVs do not fit its capacity.
		/// </summary>
		public bool WriteData(byte[] value, out Interaction interaction)
		{
			uint capacity;
			if (!IsWritable() || !IsFormatted(out capacity))
			{
				interaction = new Interaction(InteractionType.Error, "The card is not formatted or not writable");
				return false;
			}

			int header = value.Length < 0xFF ? 2 : 4;
			byte[] area = new byte[header + value.Length + 1];
			area[0] = TlvProprietary;
			if (header == 2)
			{
				area[1] = (byte)value.Length;
			}
			else
			{
				area[1] = 0xFF;
				area[2] = (byte)(value.Length >> 8);
				area[3] = (byte)value.Length;
			}
			Array.Copy(value, 0, area, header, value.Length);
			area[area.Length - 1] = TlvTerminator;

			if (area.Length > capacity)
			{
				interaction = new Interaction(InteractionType.Error, string.Format("The content needs {0} bytes, the card holds {1}", area.Length, capacity));
				return false;
			}
			return RawWrite(area, out interaction);
		}

		/// <summary>
		/// The value of the first proprietary TLV of the data area. Null, with the reason in
		/// interaction, when the card is not formatted, can't be read, or holds no such TLV.
		/// </summary>
		public byte[] ReadData(out Interaction interaction)
		{
			uint capacity;
			if (!IsFormatted(out capacity))
			{
				interaction = new Interaction(InteractionType.Error, "The card is not formatted");
				return null;
			}

			byte[] area = RawRead(capacity, out interaction);
			if (area == null)
				return null;

			int offset = 0;
			while (offset < area.Length && area[offset] != TlvTerminator)
			{
				byte tag = area[offset++];
				if (tag == TlvNull)
					continue;
				if (offset >= area.Length)
					break;
				int length = area[offset++];
				if (length == 0xFF)
				{
					if (offset + 2 > area.Length)
						break;
					length = (area[offset] << 8) | area[offset + 1];
					offset += 2;
				}
				if (offset + length > area.Length)
					break;
				if (tag == TlvProprietary)
				{
					byte[] value = new byte[length];
					Array.Copy(area, offset, value, 0, length);
					return value;
				}
				offset += length;
			}

			interaction = new Interaction(InteractionType.Error, "The card's data area holds no NortaVex content");
			return null;
		}
	}
}
