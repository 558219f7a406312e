using System;

using VeldaNix.LibCs;
using VeldaNix.PCSC;
using VeldaNix.SmartReader.NortaVexV2;

namespace MultiConf.Classes
{
	/// <summary>
	/// An NFC Forum Type 2 tag (NTAG) on a PC/SC reader, through the storage card commands of
	/// PC/SC part 3: FF CA (UID), FF B0 (read binary), FF D6 (update binary). The tag has pages
	/// of 4 bytes; pages 0..3 are the header (block 0), the data area starts at page 4.
	/// </summary>
	public class PcscType2CardInterface : NfcForumType2CardInterface
	{
		const int FirstDataPage = 4;

		readonly SCardChannel channel;

		/// <summary>
		/// The channel must be connected to the card; UID stays null when the card can't be read.
		/// </summary>
		public PcscType2CardInterface(SCardChannel channel)
		{
			UseFakeNonce = true;
			this.channel = channel;
			byte[] uid = Exchange("FFCA000000");
			if (uid != null)
			{
				tagHeader = Exchange("FFB0000010");
				if (tagHeader != null && tagHeader.Length == 16)
					UID = uid;
			}
			Logger.Debug("PC/SC Type 2 tag: UID={0}, header={1}", BinConvert.ToHex(UID), BinConvert.ToHex(tagHeader));
		}

		public override string GetDescription()
		{
			return "NFC Forum Type 2 tag (using a PC/SC reader)";
		}

		/// <summary>
		/// The data of the card's answer, null unless its status word is 9000.
		/// </summary>
		byte[] Exchange(string apdu)
		{
			CardBuffer answer = channel.Transmit(new CardBuffer(apdu));
			if (answer == null || answer.Length < 2 || answer[answer.Length - 2] != 0x90 || answer[answer.Length - 1] != 0x00)
				return null;
			return answer.GetBytes(0, answer.Length - 2);
		}

		bool WritePages(int page, byte[] data, out Interaction interaction)
		{
			for (int offset = 0; offset < data.Length; offset += 4, page++)
			{
				byte[] chunk = new byte[4];
				Array.Copy(data, offset, chunk, 0, Math.Min(4, data.Length - offset));
				if (page > 0xFF || Exchange(string.Format("FFD600{0:X2}04{1}", page, BinConvert.ToHex(chunk))) == null)
				{
					interaction = new Interaction(InteractionType.ProgrammingError, string.Format("Write failed at page {0}", page));
					return false;
				}
			}
			interaction = null;
			return true;
		}

		protected override bool RawWrite(byte[] data, out Interaction interaction)
		{
			return WritePages(FirstDataPage, data, out interaction);
		}

		public override byte[] RawRead(uint length, out Interaction interaction)
		{
			byte[] result = new byte[length];
			for (int offset = 0, page = FirstDataPage; offset < result.Length; offset += 16, page += 4)
			{
				byte[] buf = page <= 0xFF ? Exchange(string.Format("FFB000{0:X2}10", page)) : null;
				if (buf == null || buf.Length != 16)
				{
					interaction = new Interaction(InteractionType.ProgrammingError, string.Format("Read failed at page {0}", page));
					return null;
				}
				Array.Copy(buf, 0, result, offset, Math.Min(16, result.Length - offset));
			}
			interaction = null;
			return result;
		}

		/// <summary>
		/// Writes the capability container (page 3): Type 2 magic, version 1.0, data area 0x6D × 8
		/// = 872 bytes, read/write access.
		/// </summary>
		public override bool Format(out Interaction interaction)
		{
			byte[] cc = { 0xE1, 0x10, 0x6D, 0x00 };
			if (tagHeader == null || !WritePages(3, cc, out interaction))
			{
				interaction = new Interaction(InteractionType.ProgrammingError, "Format failed");
				return false;
			}
			Array.Copy(cc, 0, tagHeader, 12, 4);
			return true;
		}

		/// <summary>
		/// Leaves the data area blank: an empty NDEF message, a terminator, then zeros.
		/// </summary>
		public bool Erase(uint capacity, out Interaction interaction)
		{
			byte[] blank = new byte[capacity];
			blank[0] = 0x03;
			blank[2] = 0xFE;
			return RawWrite(blank, out interaction);
		}
	}
}
