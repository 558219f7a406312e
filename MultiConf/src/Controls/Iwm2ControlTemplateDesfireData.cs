/*
 * Edits a 9-byte DESFire data-location record kept in template register 0x03. ControlRenderValue
 * unpacks the record into the numeric inputs and the file-type radio buttons, and ControlSaveValue
 * packs it back from them. Every location field's change handler, and the control's Validating
 * event, calls SaveValue, so the register follows each edit. The embedded auth control's
 * AfterValueChange event drives the Plain/MACed/Encrypted radio buttons, and those buttons in turn
 * set the auth control's CommMode.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using MultiConf.Classes;

using VeldaNix.LibCs;

namespace MultiConf.Controls
{
	/// <remarks>
	/// Control for "read any object" / "write any object" templates
	/// </remarks>
	public partial class Iwm2ControlTemplateDesfireData : Iwm2ControlTemplateAbstract
	{
		public Iwm2ControlTemplateDesfireData()
			: base()
		{
			InitializeComponent();

			// Subscribed after InitializeComponent, so the comm-mode radio buttons follow the auth
			// mode as soon as it changes.
			iwm2ControlTemplateDesfireAuth1.AfterValueChange += new EventHandler(AfterAuthChange);
		}

		/// <summary>
		/// eByteOffset is one field used for two things: a byte offset for a standard data file, or
		/// a record number for a record file.
		/// </summary>
		private void changeByteOffsetLabel()
		{
			if (eReadingStdDataFile.Checked)
				label8.Text = T._("Offset in the file");
			else
				label8.Text = T._("Record number");
		}

		/// <summary>
		/// readingType is value[3] &amp; 0x80, so 0x00 selects the standard data file and 0x80
		/// selects the record file.
		/// </summary>
		private void changeDataLocFromReadingType(byte readingType)
		{
			eReadingStdDataFile.Checked = false;
			eReadingRecordFile.Checked = false;

			if (readingType == 0x00)
				eReadingStdDataFile.Checked = true;
			else
				eReadingRecordFile.Checked = true;

			changeByteOffsetLabel();
		}

		protected override void ControlRenderValue()
		{
			Logger.Debug("DesfireData:RenderValue");

			// Only a 9-byte value is rendered (one byte plus two uints). A null value or any other
			// length leaves the controls unchanged.
			byte[] value = defines.TemplateGet(registers, template, 0x03, type);

			Logger.Debug("LOC={0}", BinConvert.ToHex(value));

			if ((value != null) && (value.Length == (sizeof(byte) + 2 * sizeof(uint))))
			{
				UInt32 aid;
				UInt16 fid;
				UInt32 offset;
				byte size;
				byte bitOffset;
				byte byteAlignment;
				byte readingType;

				// The AID is 24-bit big-endian, so bytes 12 34 56 give 0x123456.
				aid = ((uint)value[0] << 16) | ((uint)value[1] << 8) | (uint)value[2];
				// Byte 3 holds the FID in its low 7 bits and the record-file flag in bit 7.
				fid = (byte)(value[3] & 0x7F);
				readingType = (byte)(value[3] & 0x80);


				offset = ((uint)value[4] << 16) | ((uint)value[5] << 8) | (uint)value[6];

				size = value[7];
				bitOffset = (byte)(value[8] & 0x7);
				// For example, value[8] = 0x2B gives bitOffset 3 (low 3 bits) and byteAlignment
				// 0x28 >> 3 = 5.
				byteAlignment = (byte)((value[8] & 0xF8) >> 3);


				// Each field is set only when it falls inside the control's range, so a size of 0
				// or above 240 keeps the previous eSize. Setting Value raises ValueChanged, and
				// that handler calls SaveValue.
				if ((aid >= eAid.Minimum) && (aid <= eAid.Maximum))
					eAid.Value = aid;
				if ((fid >= eFid.Minimum) && (fid <= eFid.Maximum))
					eFid.Value = fid;

				if ((offset >= eByteOffset.Minimum) && (offset <= eByteOffset.Maximum))
					eByteOffset.Value = offset;
				if ((size >= eSize.Minimum) && (size <= eSize.Maximum))
					eSize.Value = size;
				if ((bitOffset >= eBitOffset.Minimum) && (bitOffset <= eBitOffset.Maximum))
					eBitOffset.Value = bitOffset;
				if ((byteAlignment >= eByteAlignment.Minimum) && (byteAlignment <= eByteAlignment.Maximum))
					eByteAlignment.Value = byteAlignment;


				changeDataLocFromReadingType(readingType);
			}
		}

		protected override void ControlSaveValue()
		{
			Logger.Debug("DesfireData:SaveValue");

			byte[] value = new byte[9] ;
			byte[] aidBytes;
			byte[] offsetBytes;
			byte[] sizeBytes;

			// eAid displays hex. An odd-length text is padded with a leading "0", so "1A2" becomes
			// "01A2" and splits into whole bytes.
			if (eAid.Text.Length % 2 == 0)
				aidBytes = BinConvert.HexToBytes(eAid.Text);
			else
				aidBytes = BinConvert.HexToBytes("0" + eAid.Text);
				
			byte fid;
			if (eFid.Text.Length % 2 == 0)
				fid = BinConvert.HexToByte(eFid.Text);
			else
				fid = BinConvert.HexToByte("0" + eFid.Text);
				
			// Shorter results are right-aligned into bytes 0–2, so 01 A2 is stored as 00 01 A2.
			// More than three bytes shows an error and stores zero.
			if (aidBytes.Length < 2)
			{
				value[0] = 0x00;
				value[1] = 0x00;
				value[2] = aidBytes[0];
			}
			else if (aidBytes.Length < 3)
			{
				value[0] = 0x00;
				value[1] = aidBytes[0];
				value[2] = aidBytes[1];
			}
			else if (aidBytes.Length == 3)
			{
				value[0] = aidBytes[0];
				value[1] = aidBytes[1];
				value[2] = aidBytes[2];
			}
			else
			{
				MessageBox.Show(this, T._("Invalid DesFire AID") + ".", T._("Please correct your inputs"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				value[0] = 0x00;
				value[1] = 0x00;
				value[2] = 0x00;
			}

			// Mirrors the unpacking in ControlRenderValue: FID in the low bits, with bit 7 set for
			// a record file.
			value[3] = fid;
			if (eReadingRecordFile.Checked)
				value[3] |= 0x80;

			// The offset is decimal text. Its bytes are right-aligned into bytes 4–6 the same way
			// as the AID.
			offsetBytes = BinConvert.DecimalASCII_to_BYTEArray(eByteOffset.Text);
				
			if (offsetBytes.Length < 2)
			{
				value[4] = 0x00;
				value[5] = 0x00;
				value[6] = offsetBytes[0];
			}
			else if (offsetBytes.Length < 3)
			{
				value[4] = 0x00;
				value[5] = offsetBytes[0];
				value[6] = offsetBytes[1];
			}
			else if (offsetBytes.Length == 3)
			{
				value[4] = offsetBytes[0];
				value[5] = offsetBytes[1];
				value[6] = offsetBytes[2];
			}
			else
			{
				MessageBox.Show(this, T._("The offset is invalid") + ".", T._("Please correct your inputs"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				value[4] = 0x00;
				value[5] = 0x00;
				value[6] = 0x00;
			}

			sizeBytes = BinConvert.DecimalASCII_to_BYTEArray(eSize.Text);
			// On error, value[7] keeps the 0 it got from the new array.
			if (sizeBytes.Length != 1)
			{
				MessageBox.Show(this, T._("The length is invalid") + ".", T._("Please correct your inputs"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
				value[7] = sizeBytes[0];

			value[8] = 0;
			// Packs the byte alignment from bit 3 and the bit offset at bit 0, to match the
			// unpacking in ControlRenderValue.
			value[8] = BitManipulations.setBitsInByte(value[8], (byte)eByteAlignment.Value, 3);
			value[8] = BitManipulations.setBitsInByte(value[8], (byte)eBitOffset.Value, 0);

			defines.TemplateSet(registers, template, 0x03, value);
		}

		private void Iwm2ControlTemplateDesfireDataValidating(object sender, CancelEventArgs e)
		{
			SaveValue();
		}

		/// <summary>
		/// With no authentication the comm-mode buttons are disabled and Plain is forced. Checking
		/// rbPlain also sets the auth control's CommMode to Plain through rbPlain_CheckedChanged.
		/// </summary>
		private void AfterAuthChange(object sender, EventArgs e)
		{
			if (iwm2ControlTemplateDesfireAuth1.AuthMode == Iwm2ControlTemplatesDesfireAuth.AuthModeE.None)
				rbPlain.Enabled = rbMaced.Enabled = rbEncrypted.Enabled = false;
			else
				rbPlain.Enabled = rbMaced.Enabled = rbEncrypted.Enabled = true;

			if (rbPlain.Enabled)
			{
				switch (iwm2ControlTemplateDesfireAuth1.CommMode)
				{
					case Iwm2ControlTemplatesDesfireAuth.CommModeE.Plain :
						rbPlain.Checked = true;
						break;
					case Iwm2ControlTemplatesDesfireAuth.CommModeE.MACed :
						rbMaced.Checked = true;
						break;
					case Iwm2ControlTemplatesDesfireAuth.CommModeE.Encrypted :
						rbEncrypted.Checked = true;
						break;
				}
			}
			else
				rbPlain.Checked = true;

			// Only the MAC button's caption changes here. An auth mode not listed keeps the
			// caption it already had.
			switch (iwm2ControlTemplateDesfireAuth1.AuthMode)
			{
				case Iwm2ControlTemplatesDesfireAuth.AuthModeE.EV0_DES_3DES2K_All_Firmwares :
				case Iwm2ControlTemplatesDesfireAuth.AuthModeE.EV0_DES_3DES2K_Firmware_1_69 :
					rbMaced.Text = T._("MACed");
					break;
				case Iwm2ControlTemplatesDesfireAuth.AuthModeE.EV1_AES :
				case Iwm2ControlTemplatesDesfireAuth.AuthModeE.EV1_DES_3DES2K_Firmware_1_69 :
				case Iwm2ControlTemplatesDesfireAuth.AuthModeE.EV1_3DES3K_Firmware_1_69 :
					rbMaced.Text = T._("CMACed");
					break;
			}
		}

		/// <summary>
		/// Each location edit writes the whole record back at once.
		/// </summary>
		private void eReadingStdDataFile_CheckedChanged(object sender, EventArgs e)
		{
			SaveValue();
		}

		private void eReadingRecordFile_CheckedChanged(object sender, EventArgs e)
		{
			SaveValue();
		}

		private void eAid_ValueChanged(object sender, EventArgs e)
		{
			SaveValue();
		}

		private void eFid_ValueChanged(object sender, EventArgs e)
		{
			SaveValue();
		}

		private void eByteOffset_ValueChanged(object sender, EventArgs e)
		{
			SaveValue();
		}

		private void eSize_ValueChanged(object sender, EventArgs e)
		{
			SaveValue();
		}

		private void eBitOffset_ValueChanged(object sender, EventArgs e)
		{
			SaveValue();
		}

		private void eByteAlignment_ValueChanged(object sender, EventArgs e)
		{
			SaveValue();
		}

		/// <summary>
		/// CheckedChanged also fires on the button being unchecked, so only the newly checked
		/// button pushes its mode to the auth control.
		/// </summary>
		private void rbPlain_CheckedChanged(object sender, EventArgs e)
		{
			if (rbPlain.Checked)
				iwm2ControlTemplateDesfireAuth1.CommMode = Iwm2ControlTemplatesDesfireAuth.CommModeE.Plain;
		}

		private void rbMaced_CheckedChanged(object sender, EventArgs e)
		{
			if (rbMaced.Checked)
				iwm2ControlTemplateDesfireAuth1.CommMode = Iwm2ControlTemplatesDesfireAuth.CommModeE.MACed;
		}

		private void rbEncrypted_CheckedChanged(object sender, EventArgs e)
		{
			if (rbEncrypted.Checked)
				iwm2ControlTemplateDesfireAuth1.CommMode = Iwm2ControlTemplatesDesfireAuth.CommModeE.Encrypted;
		}

	}
}
