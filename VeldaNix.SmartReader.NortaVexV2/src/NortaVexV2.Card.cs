using System;
using System.Collections.Generic;

using VeldaNix.LibCs;
using VeldaNix.SmartReader.Config;

namespace VeldaNix.SmartReader.NortaVexV2
{
	/// <summary>
	/// NortaVex V2, card side. The card's data area holds one record:
	///   version (1) | brand (2) | key id (8) | content length (2, big endian) | content | signature
	/// The signature is made with the brand's writer keys over UID | nonce | the record before the
	/// signature, so it binds the content and the key identity to this card.
	/// </summary>
	public partial class NortaVexV2
	{
		const byte RecordVersion = 0x02;
		const int HeaderSize = 1 + 2 + 8 + 2;

		/// <summary>
		/// The card nonce that is signed. The card interfaces (NTAG I2C over I2C, a Type 2 tag over
		/// PC/SC) can't get one from the card (UseFakeNonce), so it is a constant.
		/// </summary>
		static readonly byte[] FakeNonce = new byte[8];

		readonly NfcForumType2CardInterface card;
		readonly ReaderKeys readerKeys;
		readonly WriterKeys writerKeys;
		readonly ConfigData config;

		// The record as read from the card.
		byte cardVersion;
		byte[] cardBrandId;
		byte[] cardKeyId;
		byte[] cardContent;
		byte[] cardSignature;
		byte[] cardSignedData;

		NortaVexV2(NfcForumType2CardInterface card, ReaderKeys readerKeys, WriterKeys writerKeys, ConfigData config)
		{
			this.card = card;
			this.readerKeys = readerKeys;
			this.writerKeys = writerKeys;
			this.config = config;
		}

		/// <summary>
		/// A writer of config to the card, signed with keys. Null when the card could not be read.
		/// </summary>
		public static NortaVexV2 CreateWriter(NfcForumType2CardInterface card, WriterKeys keys, ConfigData config)
		{
			if (card == null || card.UID == null || keys == null)
				return null;
			return new NortaVexV2(card, keys, keys, config);
		}

		/// <summary>
		/// A reader of the card, checking it against keys. Null when the card could not be read.
		/// </summary>
		public static NortaVexV2 CreateReader(NfcForumType2CardInterface card, ReaderKeys keys)
		{
			if (card == null || card.UID == null || keys == null)
				return null;
			return new NortaVexV2(card, keys, null, null);
		}

		public byte[] UID
		{
			get { return card.UID; }
		}

		public string GetDescription()
		{
			return card.GetDescription();
		}

		public bool IsFormatted(ref uint capacity, ref Interaction interaction)
		{
			return card.IsFormatted(out capacity);
		}

		public bool IsFormattable(ref uint capacity, ref Interaction interaction)
		{
			return card.IsFormattable(out capacity);
		}

		public bool Format(ref Interaction interaction)
		{
			return card.Format(out interaction);
		}

		public bool IsWritable(ref Interaction interaction)
		{
			return card.IsWritable();
		}

		byte[] SignedData(byte[] record, int length)
		{
			List<byte> data = new List<byte>(card.UID);
			data.AddRange(FakeNonce);
			for (int i = 0; i < length; i++)
				data.Add(record[i]);
			return data.ToArray();
		}

		/// <summary>
		/// Writes the content, the key identity and the signature to the card.
		/// </summary>
		public bool Write(ref Interaction interaction)
		{
			if (writerKeys == null)
			{
				interaction = new Interaction(InteractionType.ProgrammingError, "This NortaVex V2 card was not created to be written");
				return false;
			}

			byte[] content = config == null ? new byte[0] : config.Serialize();
			List<byte> record = new List<byte>();
			record.Add(RecordVersion);
			record.AddRange(writerKeys.BrandId);
			record.AddRange(writerKeys.KeyId);
			record.Add((byte)(content.Length >> 8));
			record.Add((byte)content.Length);
			record.AddRange(content);
			byte[] signed = record.ToArray();
			record.AddRange(writerKeys.Sign(SignedData(signed, signed.Length)));

			return card.WriteData(record.ToArray(), out interaction);
		}

		/// <summary>
		/// Reads the record from the card. False when the card holds none or it is malformed.
		/// </summary>
		public bool Read(ref Interaction interaction)
		{
			byte[] record = card.ReadData(out interaction);
			if (record == null)
				return false;

			int contentLength = record.Length >= HeaderSize ? (record[11] << 8) | record[12] : 0;
			if (record.Length < HeaderSize + contentLength || record[0] != RecordVersion)
			{
				interaction = new Interaction(InteractionType.Error, "The card holds no valid NortaVex V2 record");
				return false;
			}

			cardVersion = record[0];
			cardBrandId = BinUtils.Copy(record, 1, 2);
			cardKeyId = BinUtils.Copy(record, 3, 8);
			cardContent = BinUtils.Copy(record, HeaderSize, contentLength);
			cardSignature = BinUtils.Copy(record, HeaderSize + contentLength, record.Length - HeaderSize - contentLength);
			cardSignedData = SignedData(record, HeaderSize + contentLength);
			return true;
		}

		public void Dump(string prefix)
		{
			if (cardSignedData == null)
			{
				Console.WriteLine(prefix + "(nothing read)");
				return;
			}
			Console.WriteLine("{0}Version={1:X02}", prefix, cardVersion);
			Console.WriteLine("{0}BrandId={1}", prefix, BinConvert.ToHex(cardBrandId));
			Console.WriteLine("{0}KeyId={1}", prefix, BinConvert.ToHex(cardKeyId));
			Console.WriteLine("{0}Content={1}", prefix, BinConvert.ToHex(cardContent));
			Console.WriteLine("{0}Signature={1}", prefix, BinConvert.ToHex(cardSignature));
		}

		/// <summary>
		/// True when the card was signed with the key pair the reader keys belong to.
		/// </summary>
		public bool ReaderKeysMatch()
		{
			return cardSignedData != null && BinUtils.Equals(cardBrandId, readerKeys.BrandId) && BinUtils.Equals(cardKeyId, readerKeys.KeyId);
		}

		public bool VerifySignature()
		{
			return cardSignedData != null && readerKeys.Verify(cardSignedData, cardSignature);
		}
	}
}
