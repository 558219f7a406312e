/*
 * Treats an NTAG I2C chip on an FT422 channel as an NFC Forum Type 2 card. The constructor caches
 * the UID and 16-byte block 0, which Format later edits and writes back. RawRead and RawWrite map
 * a flat byte buffer onto consecutive 16-byte blocks from block 1, leaving block 0 alone.
 */
using System;

using VeldaNix.SmartReader.NtagFt422;
using VeldaNix.LibCs;

namespace VeldaNix.SmartReader.NortaVexV2
{
	public class NtagI2cCardInterface : NfcForumType2CardInterface
	{
		NTAG_I2C ntagI2c;

		public override string GetDescription()
		{
			return "NTAG I2C (using FT422 interface)";
		}

		public NtagI2cCardInterface(NTAG_I2C ntagI2c)
		{
			UseFakeNonce = true;

			Logger.Debug("Instanciating a new NTAG card over the I2C channel");

			this.ntagI2c = ntagI2c;
			// On an invalid chip UID and tagHeader stay unset, so Format returns an internal
			// error.
			if (ntagI2c.Valid)
			{
				UID = ntagI2c.UID;
				Logger.Debug("UID=" + BinConvert.ToHex(UID));

				tagHeader = ntagI2c.Read16(0x00);
				Logger.Debug("Tag header=" + BinConvert.ToHex(tagHeader));
			}
		}

		protected override bool RawWrite(byte[] data, out Interaction interaction)
		{
			int addr = 1;
			int offset = 0;
			// Blocks 1 to 255 hold at most 4080 bytes; the loop stops at whichever limit comes
			// first.
			while (addr <= 255 && offset < data.Length)
			{
				// A fresh buffer per block zero-pads the tail: 20 bytes fill block 1 and put 4
				// bytes plus 12 zeros in block 2.
				byte[] buf = new byte[16];
				int len = data.Length - offset;
				if (len >= 16)
					Array.Copy(data, offset, buf, 0, 16);
				else
					Array.Copy(data, offset, buf, 0, len);

				if (!ntagI2c.Write16((byte)addr, buf))
				{
					Logger.Debug("Failed to write the card at address " + addr);
					interaction = new Interaction(InteractionType.ProgrammingError, "Write NTAG I2C failed");
					return false;
				}

				addr += 1;
				offset += 16;
			}

			interaction = null;
			return true;
		}

		public override byte[] RawRead(uint length, out Interaction interaction)
		{
			int addr = 1;
			int offset = 0;
			byte[] result = new byte[length];
			while (addr <= 255 && offset < result.Length)
			{
				byte[] buf = ntagI2c.Read16((byte)addr);
				if (buf == null)
				{
					Logger.Debug("Failed to read the card at address " + addr);
					interaction = new Interaction(InteractionType.ProgrammingError, "Read NTAG I2C failed");
					return null;
				}

				// Only length bytes are kept, so reading 20 fetches two blocks and drops the last
				// 12 bytes of block 2.
				for (int i = 0; i < 16; i++)
					if (offset < result.Length)
						result[offset++] = buf[i];

				addr += 1;
			}

			interaction = null;
			return result;
		}

		public override bool Format(out Interaction interaction)
		{
			if (tagHeader == null)
			{
				interaction = new Interaction(InteractionType.ProgrammingError, "Internal error");
				return false;
			}

			// Capability container: magic E1, version 1.0, 0x6D times 8 = 872 data bytes, open
			// read/write access.
			tagHeader[12] = 0xE1;
			tagHeader[13] = 0x10;
			tagHeader[14] = 0x6D;
			tagHeader[15] = 0x00;

			// Block 0 is rewritten whole: bytes 1 to 11 are the ones read at construction, and
			// Write16 puts the chip's I2C address in byte 0, which reads back as 0x04.
			if (!ntagI2c.Write16(0x00, tagHeader))
			{
				interaction = new Interaction(InteractionType.ProgrammingError, "Format NTAG I2C failed");
				return false;
			}

			interaction = null;
			return true;
		}
	}
}
