using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;

using MultiConf.Classes;
using MultiConf.Forms;
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;
using VeldaNix.PCSC;
using VeldaNix.SmartReader.Config;
using VeldaNix.SmartReader.NortaVexV2;

namespace MultiConf.Wizards
{
	/// <summary>
	/// Writes, erases or reads back a NortaVex card: an NFC Forum Type 2 tag on a PC/SC reader.
	/// The content is the project's registers as TLV records (ConfigData); with "nortavex-erase"
	/// in the product (IsEraseAll) every other register gets an erase record too. A product with
	/// mode nortavex-v2 signs it with the brand's key pair (the key file that nortavex-key-tool
	/// writes, named by the product's option "secret-keyset-file"); a nortavex-v1 product uses the
	/// project's 16-byte auth/sign keys (or the keyset file's "auth"/"sign" hex values):
	///   01 | key id (8: SHA-256 of the auth key) | length (2) | content | HMAC-SHA256(sign key,
	///   UID | nonce | the record before the MAC)
	/// </summary>
	public static class WizardNortaVex
	{
		const byte V1RecordVersion = 0x01;
		const byte V2RecordVersion = 0x02;

		public static void RunWrite(Form owner, ProjectFile projectFile)
		{
			string deviceName = SelectReader(owner, ProjectFile.Mode.NortaVexV2);
			if (deviceName != null)
				Run(owner, projectFile, ProjectFile.Mode.NortaVexV2, deviceName);
		}

		public static void RunErase(Form owner, ProjectFile projectFile)
		{
			string deviceName = SelectReader(owner, ProjectFile.Mode.NortaVexErase);
			if (deviceName != null)
				Run(owner, projectFile, ProjectFile.Mode.NortaVexErase, deviceName);
		}

		public static void RunRead(Form owner, ProjectFile projectFile)
		{
			string deviceName = SelectReader(owner, ProjectFile.Mode.NortaVexRead);
			if (deviceName != null)
				Run(owner, projectFile, ProjectFile.Mode.NortaVexRead, deviceName);
		}

		/// <summary>
		/// The PC/SC reader that holds the card, null when the user cancels.
		/// </summary>
		static string SelectReader(Form owner, ProjectFile.Mode mode)
		{
			SelectReaderForm form = new SelectReaderForm();
			form.Text = ProjectFile.ModeToText_Title(mode) + T._("card: select the PC/SC reader");
			form.Mode = ProjectFile.Mode.PCSC;
			form.SupportedModes = new List<ProjectFile.Mode> { ProjectFile.Mode.PCSC };
			form.deviceName = AppConfig.ReadSettingString("NortaVexReader", "");
			form.SetRefreshPcscNonEmpty(false);
			if (form.ShowDialog(owner) != DialogResult.OK)
				return null;
			AppConfig.WriteSettingString("NortaVexReader", form.deviceName);
			return form.deviceName;
		}

		/// <summary>
		/// Runs the job (NortaVexV1/V2: write, NortaVexErase, NortaVexRead) on the card of the
		/// reader and shows the result; with autorun a success goes to the console, so nothing waits
		/// for a click. True on success.
		/// </summary>
		public static bool Run(Form owner, ProjectFile projectFile, ProjectFile.Mode mode, string deviceName, bool autorun = false)
		{
			Cursor.Current = Cursors.WaitCursor;
			string message;
			bool ok = Execute(projectFile, mode, deviceName, out message);
			Cursor.Current = Cursors.Default;
			if (ok && autorun)
				Console.WriteLine(message);
			else
				MessageBox.Show(owner, message, ProjectFile.ModeToText_Title(mode) + T._("card"), MessageBoxButtons.OK, ok ? MessageBoxIcon.Information : MessageBoxIcon.Error);
			return ok;
		}

		public static bool Execute(ProjectFile projectFile, ProjectFile.Mode mode, string deviceName, out string message)
		{
			bool write = (mode == ProjectFile.Mode.NortaVexV1 || mode == ProjectFile.Mode.NortaVexV2);
			if (projectFile == null && mode != ProjectFile.Mode.NortaVexErase && mode != ProjectFile.Mode.NortaVexRead)
			{
				message = Translations.MiWriteCardClickCalledCithoutProject;
				return false;
			}

			Reader reader = Reader.Create(ProjectFile.Mode.PCSC, deviceName);
			SCardChannel channel = reader.GetSCardChannel();
			if (!channel.Connect())
			{
				message = Translations.UnableToConnectTo;
				return false;
			}
			try
			{
				PcscType2CardInterface card = new PcscType2CardInterface(channel);
				uint capacity;
				Interaction interaction = null;
				if (card.UID == null)
				{
					message = Translations.UnableToConnectTo;
					return false;
				}
				if (!card.IsFormatted(out capacity) && (!card.IsFormattable(out capacity) || !card.Format(out interaction) || !card.IsFormatted(out capacity)))
				{
					message = interaction != null ? interaction.Message : T._("The card is neither formatted nor formattable");
					return false;
				}

				if (mode == ProjectFile.Mode.NortaVexErase)
				{
					bool erased = card.Erase(capacity, out interaction);
					message = erased ? Translations.CardErased : Translations.ErrorErasingCard + " " + interaction;
					return erased;
				}

				// A read shows what the card holds; the project's keys, when there is one, check it
				string held = null;
				if (mode == ProjectFile.Mode.NortaVexRead)
				{
					held = Describe(card.ReadData(out interaction));
					if (projectFile == null)
					{
						message = T._("NortaVex card {0}: {1}", BinConvert.ToHex(card.UID), held ?? T._("no NortaVex record"));
						return held != null;
					}
				}

				bool v2 = projectFile.SupportedModes.Contains(ProjectFile.Mode.NortaVexV2);
				byte[] authKey = null, signKey = null;
				WriterKeys keys = null;
				string keyFile = Path.Combine(AppUtils.BaseDirectory, "conf", projectFile.SecretKeysetFile());
				if (v2)
					keys = WriterKeys.LoadFromFile(keyFile, ref interaction);
				if (v2 ? keys == null : !LoadV1Keys(projectFile, keyFile, out authKey, out signKey))
				{
					message = v2 ? interaction.Message : T._("The project holds no NortaVex V1 keys (auth and sign, 16 bytes each)");
					return false;
				}

				if (write)
				{
					ConfigData config = ConfigData.FromBuffer(Content(projectFile));
					bool written;
					if (v2)
						written = NortaVexV2.CreateWriter(card, keys, config).Write(ref interaction);
					else
						written = card.WriteData(V1Record(card.UID, authKey, signKey, config == null ? new byte[0] : config.Serialize()), out interaction);
					message = written ? T._("NortaVex {0} card {1} written ({2} bytes of content)", v2 ? "V2" : "V1", BinConvert.ToHex(card.UID), config == null ? 0 : config.Serialize().Length)
						: Translations.ErrorWritingDataToCard + " " + interaction;
					return written;
				}

				// Read back and check
				bool read, valid;
				if (v2)
				{
					NortaVexV2 nv = NortaVexV2.CreateReader(card, keys);
					read = nv.Read(ref interaction);
					valid = read && nv.ReaderKeysMatch() && nv.VerifySignature();
				}
				else
				{
					byte[] record = card.ReadData(out interaction);
					read = record != null && record.Length > 11 + 32;
					valid = read && BinUtils.Equals(record, V1Record(card.UID, authKey, signKey, BinUtils.Copy(record, 11, record.Length - 11 - 32)));
				}
				message = T._("NortaVex card {0}: {1}", BinConvert.ToHex(card.UID), valid ? T._("valid, signed with the project's keys")
					: read ? T._("not signed with the project's keys") : interaction != null ? interaction.Message : T._("no NortaVex record"))
					+ (held == null ? "" : "\n" + held);
				return valid;
			}
			finally
			{
				channel.Disconnect();
				// ReaderPcsc's finalizer closes the channel: the reader must live until here
				GC.KeepAlive(reader);
			}
		}

		/// <summary>
		/// The card content: the project's register records, and with IsEraseAll an erase record
		/// for every other register.
		/// </summary>
		static byte[] Content(ProjectFile projectFile)
		{
			List<byte> buffer = new List<byte>();
			bool[] set = new bool[256];
			foreach (ConfigData.TLV tlv in projectFile.Registers.ToTLVs(0x00, 0xFE))
			{
				buffer.AddRange(tlv.Serialize());
				set[tlv.Tag] = true;
			}
			if (projectFile.IsEraseAll)
				for (int register = 0; register <= 0xFE; register++)
					if (!set[register])
						buffer.AddRange(new ConfigData.TLV((byte)register, null).Serialize());
			return buffer.ToArray();
		}

		/// <summary>
		/// The version, brand (V2), key id and content registers of a card's record; null when it
		/// is no NortaVex record.
		/// </summary>
		static string Describe(byte[] record)
		{
			if (record == null || record.Length == 0 || (record[0] != V1RecordVersion && record[0] != V2RecordVersion))
				return null;
			// V2 has the 2-byte brand after the version
			int keyIdOffset = (record[0] == V2RecordVersion) ? 3 : 1;
			int end = (record.Length < keyIdOffset + 10) ? int.MaxValue : keyIdOffset + 10 + ((record[keyIdOffset + 8] << 8) | record[keyIdOffset + 9]);
			if (end > record.Length)
				return null;
			string registers = "";
			for (int i = keyIdOffset + 10; i + 1 < end; i += 2 + record[i + 1])
				registers += string.Format(" {0:X2}={1}", record[i], BinConvert.ToHex(record, i + 2, record[i + 1]));
			return T._("version {0:X2}{1}, key id {2}, registers:{3}", record[0], keyIdOffset == 3 ? T._(", brand {0}", BinConvert.ToHex(record, 1, 2)) : "",
				BinConvert.ToHex(record, keyIdOffset, 8), registers);
		}

		static bool LoadV1Keys(ProjectFile projectFile, string keyFile, out byte[] authKey, out byte[] signKey)
		{
			authKey = projectFile.CustomAuthKey;
			signKey = projectFile.CustomSignKey;
			if ((authKey == null || signKey == null) && File.Exists(keyFile))
			{
				JSONObject keyset = JSONObject.Parse(File.ReadAllText(keyFile));
				if (keyset != null)
				{
					authKey = authKey ?? BinConvert.HexToBytes(keyset.GetString("auth"));
					signKey = signKey ?? BinConvert.HexToBytes(keyset.GetString("sign"));
				}
			}
			return authKey != null && authKey.Length == 16 && signKey != null && signKey.Length == 16;
		}

		public static byte[] V1Record(byte[] uid, byte[] authKey, byte[] signKey, byte[] content)
		{
			List<byte> record = new List<byte> { V1RecordVersion };
			using (SHA256 sha = SHA256.Create())
				record.AddRange(BinUtils.Copy(sha.ComputeHash(authKey), 0, 8));
			record.Add((byte)(content.Length >> 8));
			record.Add((byte)content.Length);
			record.AddRange(content);
			List<byte> signed = new List<byte>(uid);
			signed.AddRange(new byte[8]);
			signed.AddRange(record);
			using (HMACSHA256 hmac = new HMACSHA256(signKey))
				record.AddRange(hmac.ComputeHash(signed.ToArray()));
			return record.ToArray();
		}
	}
}
