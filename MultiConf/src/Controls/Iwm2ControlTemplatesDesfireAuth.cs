/*
 * Edits the authentication part of a Desfire template: tag 0x05 holds a packed record
 * (communication mode, diversification flag, key number, a mode code and, depending on length, the
 * key itself), tag 0x06 holds the diversification input, and a separate secure-element entry can
 * hold the key instead. ControlRenderValue decodes those registers into the controls, and
 * ControlSaveValue encodes the controls back, choosing the record length from the mode and the
 * key. Every control event handler ends in SaveValue, so each edit is written at once. The combo
 * box index is cast straight to AuthModeE, so the item order and the enum order must stay in step.
 */
using MultiConf.Classes;
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MultiConf.Controls
{
	/// <summary>
	/// Reads and writes the template through the inherited defines, registers, template and type
	/// members, and takes part in the base class's render/save cycle through the two overrides.
	/// </summary>
	public class Iwm2ControlTemplatesDesfireAuth : Iwm2ControlTemplateAbstract
	{
		/// <summary>
		/// Values are the two-bit field stored in bits 7-6 of the first byte of tag 0x05.
		/// </summary>
		public enum CommModeE
		{
			Plain = 0,
			MACed = 1,
			RFU = 2,
			Encrypted = 3,

		}

		/// <summary>
		/// Order matters: the numeric value is used as the cbAuthMode item index in both
		/// directions.
		/// </summary>
		public enum AuthModeE
		{
			None = 0,
			EV0_DES_3DES2K_All_Firmwares,
			EV0_DES_3DES2K_Firmware_1_69,
			EV1_DES_3DES2K_Firmware_1_69,
			EV1_3DES3K_Firmware_1_69,
			EV1_AES,
		}

		/// <summary>
		/// Refreshed from the "has-secure-element" option on every render; it gates the
		/// secure-element checkbox and the secure-element key path.
		/// </summary>
		bool HasSecureElement = false;
		/// <summary>
		/// Setting this during render can already trigger a save when the base class reports
		/// Prepared and Writable.
		/// </summary>
		public CommModeE CommMode
		{
			get
			{
				return _commMode;
			}
			set
			{
				_commMode = value;

				if (Prepared && Writable)
					SaveValue();
			}
		}
		CommModeE _commMode;
		public AuthModeE AuthMode { get; private set; }
		public Iwm2ControlTemplatesDesfireAuth()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Decodes tag 0x05 in two passes: the low nibble of the second byte gives a first guess at
		/// mode and key size, then the record length overrides it and fixes where the key starts.
		/// Example: first byte 0xE2 gives comm mode (0xE2&gt;&gt;6)&amp;3 = 3 (Encrypted),
		/// diversification on (0x20 set), key number 0xE2&amp;0x0F = 2.
		/// </summary>
		protected override void ControlRenderValue()
		{
			Logger.Debug("DesfireAuth:RenderValue");

			HasSecureElement = StrUtils.ReadBoolean(GetOption("has-secure-element"));

			byte[] aut = defines.TemplateGet(registers, template, 0x05, type);
			Logger.Debug("AUT={0}", BinConvert.ToHex(aut));

			byte[] divInput = defines.TemplateGet(registers, template, 0x06, type);
			Logger.Debug("DIV={0}", BinConvert.ToHex(divInput));

			// Stays None when the record is missing or shorter than 2 bytes, so the combo box
			// falls back to "No authentication".
			AuthMode = AuthModeE.None;

			int keySize = 0;
			int keyStart = 0;
			bool keyInSE = false;
			bool diversify = false;

			if ((aut != null) && (aut.Length >= 2))
			{
				CommMode = (CommModeE)((aut[0] >> 6) & 0x03);
				Logger.Debug("DesfireAuth:CommMode={0}", CommMode);

				diversify = ((aut[0] & 0x20) != 0);
				Logger.Debug("DesfireAuth:Diversification={0}", diversify);

				byte keyNo = (byte)(aut[0] & 0x0F);
				Logger.Debug("DesfireAuth:KeyNumber={0:X02}", keyNo);
				eKeyNumber.Text = BinConvert.ToHex(keyNo);

				// Codes 1, 2 and 3 match the values ControlSaveValue writes into the second byte;
				// any other code leaves the mode and size unchanged.
				switch (aut[1] & 0x0F)
				{
					case 0:
						keySize = 0;
						AuthMode = AuthModeE.None;
						break;
					case 1:
						keySize = 16;
						AuthMode = AuthModeE.EV0_DES_3DES2K_Firmware_1_69;
						break;
					case 2:
						keySize = 16;
						AuthMode = AuthModeE.EV1_DES_3DES2K_Firmware_1_69;
						break;
					case 3:
						keySize = 16;
						AuthMode = AuthModeE.EV1_AES;
						break;
					default:
						break;
				}

				// The length selects the layout. 9 or 17 bytes: one header byte, then an 8- or
				// 16-byte key from offset 1. 10, 18 or 26 bytes: two header bytes, then an 8-, 16-
				// or 24-byte key from offset 2. 2 to 4 bytes: no key in the template at all.
				switch(aut.Length)
				{
					case 2:
					case 3:
					case 4:
						// New firmwares desfire template sending just the "common key number"
						// The Authentication mode is not store on the card. The only modifiable value is the "common key number"
						// The auth key has to be on the SAM when using those templates
						// The key size can by anything, the only important info geting here is the auth kay number
						keyInSE = true;
						break;
					case 9:
						keySize = 16;
						keyStart = 1;
						AuthMode = AuthModeE.EV0_DES_3DES2K_All_Firmwares;
						break;
					case 17:
						keySize = 16;
						keyStart = 1;
						AuthMode = AuthModeE.EV0_DES_3DES2K_All_Firmwares;
						break;
					// No mode is set here, so 10- and 18-byte records keep the mode decoded from
					// the second byte.
					case 10:
					case 18:
						keySize = 16;
						keyStart = 2;
						break;
					case 26:
						keySize = 24;
						keyStart = 2;
						AuthMode = AuthModeE.EV1_3DES3K_Firmware_1_69;
						break;
				}
			}

			Logger.Debug("DesfireAuth:UseSecureElement={0}", keyInSE);
			Logger.Debug("DesfireAuth:AuthMode={0}", AuthMode.ToString());
			Logger.Debug("DesfireAuth:KeySize={0}", keySize);

			// Diversification and the System ID are only offered for EV1 AES; other modes clear
			// and disable them.
			if (AuthMode == AuthModeE.EV1_AES)
			{
				cbKeyDiversification.Enabled = true;
				cbKeyDiversification.Checked = diversify;
				eSystemId.Enabled = diversify;
				if (diversify && divInput != null)
				{
					eSystemId.Text = BinConvert.ToHex(divInput);
				}
				else
				{
					eSystemId.Text = "";
				}
			}
			else
			{
				cbKeyDiversification.Enabled = false;
				eSystemId.Enabled = false;
				eSystemId.Text = "";
			}

			if (HasSecureElement)
			{
				Logger.Debug("DesfireAuth:The device has a SAM");
				cbKeyInSE.Enabled = true;
				cbKeyInSE.Checked = keyInSE;
			}
			else
			{
				Logger.Debug("DesfireAuth:The device does not have a SAM");
				cbKeyInSE.Enabled = false;
				cbKeyInSE.Checked = false;
			}

			if (HasSecureElement && keyInSE)
			{
				// The key size still comes from the mode code in the second byte, since short
				// records carry no key; with code 0 nothing is read.
				if (keySize != 0)
				{
					// Key is inside the SAM
					Logger.Debug("DesfireAuth:Reading the key from the SAM entries");
					byte[] se = defines.TemplateGetSecureElementKey(registers, template);
					byte[] key = new byte[keySize];

					// The key sits after two header bytes of the secure-element entry, matching
					// the layout ControlSaveValue builds.
					Array.ConstrainedCopy(se, 2, key, 0, keySize);
					Logger.Debug("Desfire:KeyValue={0}", BinConvert.ToHex(key));
					eKeyValue.MaxLength = keySize * 2;
					eKeyValue.Text = BinConvert.ToHex(key);
				}
			}
			else
			{
				// Key is inside the template
				if ((keySize != 0) && (keyStart != 0))
				{
					Logger.Debug("DesfireAuth:Reading the key from the template");
					byte[] key = new byte[keySize];
					// A single DES key is stored on its 8 bytes: as a 16-byte key both halves are
					// these 8 bytes.
					int stored = Math.Min(keySize, aut.Length - keyStart);
					Array.ConstrainedCopy(aut, keyStart, key, 0, stored);
					if (stored == 8)
						Array.Copy(key, 0, key, 8, 8);
					Logger.Debug("Desfire:KeyValue={0}", BinConvert.ToHex(key));
					eKeyValue.MaxLength = keySize * 2;
					eKeyValue.Text = BinConvert.ToHex(key);
				}
			}
			// If the index changes, cbAuthMode_SelectedIndexChanged runs and saves again with the
			// controls just filled in.
			cbAuthMode.SelectedIndex = (int)AuthMode;
			ShowKeyHint(AuthMode);
		}

		/// <summary>
		/// Validates the inputs first and returns without writing anything if the key or the System
		/// ID is rejected. Otherwise it writes tag 0x05 either as a short record plus a
		/// secure-element entry (AES with the key in the SAM) or as a record that holds the key
		/// itself, then writes or clears tag 0x06 and notifies the parent.
		/// </summary>
		protected override void ControlSaveValue()
		{
			Logger.Debug("DesfireAuth:SaveValue");

			if (cbAuthMode.SelectedIndex <= 0)
			{
				Logger.Debug("DesfireAuth:Clearing authentication");
				defines.TemplateClear(registers, template, 0x05);
				defines.TemplateClear(registers, template, 0x06);
				defines.TemplateRemoveSecureElementKey(registers, template);
				return;
			}

			if (!isKeyValid())
			{
				Logger.Debug("DesfireAuth:Key value is not valid");
				// The message box appears only once the field is full length, so a key that is
				// still being typed just turns red without a popup on every key press.
				if (eKeyValue.Text.Length == eKeyValue.MaxLength)
				{
					MessageBox.Show(this, T._("Invalid key"), T._("Please correct your inputs"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				eKeyValue.BackColor = Color.Red;
				return;
			}
			else
			{
				eKeyValue.BackColor = SystemColors.Window;
			}
			// The System ID is hex text, so an odd number of digits cannot form whole bytes.
			if (eSystemId.Enabled && eSystemId.Text.Length % 2 != 0)
			{
				Logger.Debug("DesfireAuth:SystemID is not valid");
				eSystemId.BackColor = Color.Red;
				return;
			}
			else
			{
				eSystemId.BackColor = SystemColors.Window;
			}

			this.AuthMode = (AuthModeE)cbAuthMode.SelectedIndex;
			Logger.Debug("DesfireAuth:AuthMode={0}", AuthMode.ToString());

			bool desKey = false;
			int keySize = 0;

			switch (AuthMode)
			{
				case AuthModeE.EV0_DES_3DES2K_All_Firmwares:
				case AuthModeE.EV0_DES_3DES2K_Firmware_1_69:
				case AuthModeE.EV1_DES_3DES2K_Firmware_1_69:
					desKey = true;
					keySize = 16;
					break;
				case AuthModeE.EV1_3DES3K_Firmware_1_69:
					desKey = true;
					keySize = 24;
					break;
				case AuthModeE.EV1_AES:
					keySize = 16;
					break;
			}
			Logger.Debug("DesfireAuth:KeySize={0}", keySize);

			if (keySize > 0)
			{
				// The "0" prefix turns a single hex digit from the up-down control into a full
				// byte; the mask keeps it within the four-bit key-number field.
				byte keyNo = BinConvert.HexToByte("0" + eKeyNumber.Text);
				keyNo &= 0x0F;
				Logger.Debug("DesfireAuth:KeyNumber={0:X02}", keyNo);

				byte[] key = BinConvert.HexToBytes(eKeyValue.Text);
				key = BinUtils.EnsureSize(key, keySize, keySize);
				Logger.Debug("DesfireAuth:KeyValue={0}", BinConvert.ToHex(key));
				bool singleDesKey = false;

				// Equal first and second 8-byte halves mark a single DES key, which is then stored
				// as only 8 bytes and expanded back to 16 by ControlRenderValue.
				if (BinUtils.Equals(key, 0, key, 8, 8))
				{
					if (desKey)
						Logger.Debug("DesfireAuth:Simple Des key");
					singleDesKey = true;
				}
				else
				{
					if (desKey)
						Logger.Debug("DesfireAuth:Triple Des key");
					singleDesKey = false;
				}

				if (HasSecureElement && AuthMode == AuthModeE.EV1_AES && cbKeyInSE.Checked)
				{
					// Layout: fixed first byte 0x28, flag byte with 0x80 set for diversification,
					// then the key from offset 2, where ControlRenderValue reads it back.
					byte[] se = new byte[2 + keySize];
					se[0] = 0x28;
					se[1] = 0x00;
					if (cbKeyDiversification.Checked)
						se[1] |= 0x80;

					Array.Copy(key, 0, se, 2, keySize);

					defines.TemplateSetSecureElementKey(registers, template, se);

					// Only two bytes are written here: the header and mode code 0x03. The length
					// of 2 is what makes ControlRenderValue treat the key as held in the secure
					// element.
					byte[] aut = new byte[2];
					aut[0] = (byte)CommMode;
					aut[0] <<= 6;
					aut[0] |= keyNo;
					if (cbKeyDiversification.Checked)
						aut[0] |= 0x20;
					aut[1] = 0x03;

					Logger.Debug("AUT={0}", BinConvert.ToHex(aut));
					defines.TemplateSet(registers, template, 0x05, aut);
				}
				else
				{
					defines.TemplateRemoveSecureElementKey(registers, template);
					byte[] aut = null;
					switch (AuthMode)
					{
						// The 9- or 17-byte form has only the header byte, with no mode code,
						// which ControlRenderValue recognises by length alone.
						case AuthModeE.EV0_DES_3DES2K_All_Firmwares:
							if (singleDesKey)
							{
								Logger.Debug("DesfireAuth:AUT on 9 bytes");
								aut = new byte[9];
								Array.Copy(key, 0, aut, 1, 8);
							}
							else
							{
								Logger.Debug("DesfireAuth:AUT on 17 bytes");
								aut = new byte[17];
								Array.Copy(key, 0, aut, 1, 16);
							}

							aut[0] = (byte)CommMode;
							aut[0] <<= 6;
							aut[0] |= keyNo;
							break;

						case AuthModeE.EV0_DES_3DES2K_Firmware_1_69:
							if (singleDesKey)
							{
								Logger.Debug("DesfireAuth:AUT on 10 bytes (DES EV0)");
								aut = new byte[10];
								Array.Copy(key, 0, aut, 2, 8);
							}
							else
							{
								Logger.Debug("DesfireAuth:AUT on 18 bytes (3DES EV0)");
								aut = new byte[18];
								Array.Copy(key, 0, aut, 2, 16);
							}

							aut[0] = (byte)CommMode;
							aut[0] <<= 6;
							aut[0] |= keyNo;
							aut[1] = 0x01;

							break;

						case AuthModeE.EV1_DES_3DES2K_Firmware_1_69:
							if (singleDesKey)
							{
								Logger.Debug("DesfireAuth:AUT on 10 bytes (DES EV1)");
								aut = new byte[10];
								Array.Copy(key, 0, aut, 2, 8);
							}
							else
							{
								Logger.Debug("DesfireAuth:AUT on 18 bytes (3DES EV1)");
								aut = new byte[18];
								Array.Copy(key, 0, aut, 2, 16);
							}

							aut[0] = (byte)CommMode;
							aut[0] <<= 6;
							aut[0] |= keyNo;
							aut[1] = 0x02;

							break;

						// The 26-byte length is what ControlRenderValue uses to recognise this
						// mode, since the mode code byte is the same as for EV1 DES/3DES2K.
						case AuthModeE.EV1_3DES3K_Firmware_1_69:
							Logger.Debug("DesfireAuth:AUT on 26 bytes (3DES3K EV1)");
							aut = new byte[26];
							Array.Copy(key, 0, aut, 2, 24);

							aut[0] = (byte)CommMode;
							aut[0] <<= 6;
							aut[0] |= keyNo;
							aut[1] = 0x02;

							break;

						case AuthModeE.EV1_AES:
							Logger.Debug("DesfireAuth:AUT on 16 bytes (AES EV1)");
							aut = new byte[18];
							Array.Copy(key, 0, aut, 2, 16);

							aut[0] = (byte)CommMode;
							aut[0] <<= 6;
							aut[0] |= keyNo;
							if (cbKeyDiversification.Checked)
								aut[0] |= 0x20;
							aut[1] = 0x03;

							break;
					}

					Logger.Debug("AUT={0}", BinConvert.ToHex(aut));
					defines.TemplateSet(registers, template, 0x05, aut);
				}
			}

			// Tag 0x06 is kept in step with the checkbox, so unchecking diversification also
			// removes any stored System ID.
			if (cbKeyDiversification.Checked)
			{
				byte[] div = BinConvert.HexToBytes(eSystemId.Text);
				Logger.Debug("DIV={0}", BinConvert.ToHex(div));
				defines.TemplateSet(registers, template, 0x06, div);
			}
			else
			{
				defines.TemplateClear(registers, template, 0x06);
			}

			if (AfterValueChange != null)
			{
				Logger.Debug("DesfireAuth:Saved, updating parent...");
				AfterValueChange(null, null);
			}
		}

		/// <summary>
		/// With no authentication selected, any key text is accepted because it is never saved.
		/// </summary>
		private bool isKeyValid()
		{
			if (cbAuthMode.SelectedIndex <= 0)
				return true;

			return MultiConfUtils.isKeyValid(eKeyValue.Text, eKeyValue.MaxLength);
		}

		private void ShowKeyHint(AuthModeE AuthMode)
		{
			switch (AuthMode)
			{
				case AuthModeE.EV0_DES_3DES2K_All_Firmwares:
				case AuthModeE.EV0_DES_3DES2K_Firmware_1_69:
				case AuthModeE.EV1_DES_3DES2K_Firmware_1_69:
					lbKeyHint.Text = T._("DES or 3DES key (16 bytes)");
					break;
				case AuthModeE.EV1_3DES3K_Firmware_1_69:
					lbKeyHint.Text = T._("3DES3K key (24 bytes)");
					break;
				case AuthModeE.EV1_AES:
					lbKeyHint.Text = T._("AES-128 key (16 bytes)");
					break;
				default:
					lbKeyHint.Text = "";
					break;
			}
		}

		/// <summary>
		/// Recomputes which inputs apply to the new mode and trims the key text to 2 hex digits per
		/// key byte. For example, switching from 3DES3K (48 digits) to AES keeps the first 32; with
		/// no authentication the text becomes empty.
		/// </summary>
		private void cbAuthMode_SelectedIndexChanged(object sender, EventArgs e)
		{
			AuthModeE selectedMode = (AuthModeE)cbAuthMode.SelectedIndex;
			ShowKeyHint(selectedMode);
			int keySize = 0;

			switch ((AuthModeE)cbAuthMode.SelectedIndex)
			{
				case AuthModeE.EV0_DES_3DES2K_All_Firmwares:
				case AuthModeE.EV0_DES_3DES2K_Firmware_1_69:
				case AuthModeE.EV1_DES_3DES2K_Firmware_1_69:
					keySize = 16;
					break;
				case AuthModeE.EV1_3DES3K_Firmware_1_69:
					keySize = 24;
					break;
				case AuthModeE.EV1_AES:
					keySize = 16;
					break;
			}

			eKeyNumber.Enabled = (keySize == 0) ? false : true;
			eKeyValue.Enabled = (keySize == 0) ? false : true;

			if (eKeyValue.Text.Length > (2 * keySize))
			{
				eKeyValue.Text = eKeyValue.Text.Substring(0, (2 * keySize));
			}
			eKeyValue.MaxLength = (2 * keySize);

			cbKeyDiversification.Enabled = ((AuthModeE)cbAuthMode.SelectedIndex == AuthModeE.EV1_AES) ? true : false;
			if (cbKeyDiversification.Enabled == false)
			{
				cbKeyDiversification.Checked = false;
			}

			eSystemId.Enabled = (((AuthModeE)cbAuthMode.SelectedIndex == AuthModeE.EV1_AES) && cbKeyDiversification.Checked) ? true : false;
			// Storing the key in the secure element is offered only for EV1 AES on devices that
			// report a SAM, matching the condition in ControlSaveValue.
			cbKeyInSE.Enabled = (HasSecureElement && ((AuthModeE)cbAuthMode.SelectedIndex == AuthModeE.EV1_AES)) ? true : false;
			if (cbKeyInSE.Enabled == false)
			{
				cbKeyInSE.Checked = false;
			}

			SaveValue();
		}

		private void eKeyValue_KeyUp(object sender, KeyEventArgs e)
		{
			SaveValue();
		}

		private void cbKeyDiversification_CheckedChanged(object sender, EventArgs e)
		{
			// Only EV1 AES leaves this checkbox enabled, so in practice the System ID is editable
			// only in that mode.
			eSystemId.Enabled = ((cbAuthMode.SelectedIndex > 0) && cbKeyDiversification.Checked) ? true : false;
			SaveValue();
		}

		private void eSystemId_KeyUp(object sender, KeyEventArgs e)
		{
			SaveValue();
		}

		private void cbKeyInSE_CheckedChanged(object sender, EventArgs e)
		{
			SaveValue();
		}

		private void eKeyNumber_ValueChanged(object sender, EventArgs e)
		{
			SaveValue();
		}

		/// <summary>
		/// Holds designer components that Dispose releases along with the control.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The key number is entered in hex with a maximum of 14 (0x0E), and the
		/// six combo items follow the AuthModeE order.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.label20 = new System.Windows.Forms.Label();
			this.cbKeyInSE = new System.Windows.Forms.CheckBox();
			this.eKeyNumber = new System.Windows.Forms.NumericUpDown();
			this.lbKeyNumber = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.cbAuthMode = new System.Windows.Forms.ComboBox();
			this.cbKeyDiversification = new System.Windows.Forms.CheckBox();
			this.eSystemId = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.eKeyValue = new System.Windows.Forms.TextBox();
			this.lbKeyHint = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.eKeyNumber)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(174)))), ((int)(((byte)(141)))), ((int)(((byte)(128)))));
			this.panel1.Controls.Add(this.label20);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(735, 24);
			this.panel1.TabIndex = 21;
			// 
			// label20
			// 
			this.label20.AutoSize = true;
			this.label20.Font = new System.Drawing.Font("Calibri", 11.25F);
			this.label20.ForeColor = System.Drawing.Color.White;
			this.label20.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label20.Location = new System.Drawing.Point(4, 4);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(99, 18);
			this.label20.TabIndex = 20;
			this.label20.Text = "Authentication";
			// 
			// cbKeyInSE
			// 
			this.cbKeyInSE.AutoSize = true;
			this.cbKeyInSE.Location = new System.Drawing.Point(10, 173);
			this.cbKeyInSE.Name = "cbKeyInSE";
			this.cbKeyInSE.Size = new System.Drawing.Size(323, 22);
			this.cbKeyInSE.TabIndex = 22;
			this.cbKeyInSE.Text = "Store the key value in the reader's Secure Element";
			this.cbKeyInSE.UseVisualStyleBackColor = true;
			this.cbKeyInSE.CheckedChanged += new System.EventHandler(this.cbKeyInSE_CheckedChanged);
			// 
			// eKeyNumber
			// 
			this.eKeyNumber.Hexadecimal = true;
			this.eKeyNumber.Location = new System.Drawing.Point(275, 71);
			this.eKeyNumber.Maximum = new decimal(new int[] {
			14,
			0,
			0,
			0});
			this.eKeyNumber.Name = "eKeyNumber";
			this.eKeyNumber.Size = new System.Drawing.Size(58, 26);
			this.eKeyNumber.TabIndex = 24;
			this.eKeyNumber.ValueChanged += new System.EventHandler(this.eKeyNumber_ValueChanged);
			// 
			// lbKeyNumber
			// 
			this.lbKeyNumber.AutoSize = true;
			this.lbKeyNumber.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lbKeyNumber.Location = new System.Drawing.Point(7, 73);
			this.lbKeyNumber.Name = "lbKeyNumber";
			this.lbKeyNumber.Size = new System.Drawing.Size(239, 18);
			this.lbKeyNumber.TabIndex = 23;
			this.lbKeyNumber.Text = "Key number in the Desfire application :";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label1.Location = new System.Drawing.Point(7, 37);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(139, 18);
			this.label1.TabIndex = 26;
			this.label1.Text = "Authentication mode:";
			// 
			// cbAuthMode
			// 
			this.cbAuthMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbAuthMode.FormattingEnabled = true;
			this.cbAuthMode.Items.AddRange(new object[] {
			"No authentication",
			"Authentication EV0 DES/3DES2K - All firmwares versions",
			"Authentication EV0 DES/3-DES - Firmwares starting with version 1.69",
			"Authentication EV1 DES/3DES2K - Firmwares starting with version 1.69",
			"Authentication EV1 3DES3K - Firmwares starting with version 1.69",
			"Authentication EV1 AES - Firmwares starting with version 1.69"});
			this.cbAuthMode.Location = new System.Drawing.Point(165, 34);
			this.cbAuthMode.Name = "cbAuthMode";
			this.cbAuthMode.Size = new System.Drawing.Size(475, 26);
			this.cbAuthMode.TabIndex = 28;
			this.cbAuthMode.SelectedIndexChanged += new System.EventHandler(this.cbAuthMode_SelectedIndexChanged);
			// 
			// cbKeyDiversification
			// 
			this.cbKeyDiversification.AutoSize = true;
			this.cbKeyDiversification.Location = new System.Drawing.Point(10, 145);
			this.cbKeyDiversification.Name = "cbKeyDiversification";
			this.cbKeyDiversification.Size = new System.Drawing.Size(378, 22);
			this.cbKeyDiversification.TabIndex = 29;
			this.cbKeyDiversification.Text = "Perform key diversification using card's UID and System ID:";
			this.cbKeyDiversification.UseVisualStyleBackColor = true;
			this.cbKeyDiversification.CheckedChanged += new System.EventHandler(this.cbKeyDiversification_CheckedChanged);
			// 
			// eSystemId
			// 
			this.eSystemId.Enabled = false;
			this.eSystemId.Location = new System.Drawing.Point(395, 143);
			this.eSystemId.Name = "eSystemId";
			this.eSystemId.Size = new System.Drawing.Size(100, 26);
			this.eSystemId.TabIndex = 30;
			this.eSystemId.KeyUp += new System.Windows.Forms.KeyEventHandler(this.eSystemId_KeyUp);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label2.Location = new System.Drawing.Point(7, 110);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(82, 18);
			this.label2.TabIndex = 31;
			this.label2.Text = "Value of key:";
			// 
			// eKeyValue
			// 
			this.eKeyValue.BackColor = System.Drawing.SystemColors.Window;
			this.eKeyValue.Font = new System.Drawing.Font("Calibri Light", 11.25F);
			this.eKeyValue.Location = new System.Drawing.Point(165, 107);
			this.eKeyValue.MaxLength = 32;
			this.eKeyValue.Name = "eKeyValue";
			this.eKeyValue.Size = new System.Drawing.Size(274, 26);
			this.eKeyValue.TabIndex = 32;
			this.eKeyValue.Text = "00000000000000000000000000000000";
			this.eKeyValue.KeyUp += new System.Windows.Forms.KeyEventHandler(this.eKeyValue_KeyUp);
			// 
			// lbKeyHint
			// 
			this.lbKeyHint.AutoSize = true;
			this.lbKeyHint.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lbKeyHint.Location = new System.Drawing.Point(454, 110);
			this.lbKeyHint.Name = "lbKeyHint";
			this.lbKeyHint.Size = new System.Drawing.Size(0, 18);
			this.lbKeyHint.TabIndex = 33;
			// 
			// Iwm2ControlTemplatesDesfireAuth
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 18F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lbKeyHint);
			this.Controls.Add(this.eKeyValue);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.eSystemId);
			this.Controls.Add(this.cbKeyDiversification);
			this.Controls.Add(this.cbAuthMode);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.eKeyNumber);
			this.Controls.Add(this.lbKeyNumber);
			this.Controls.Add(this.cbKeyInSE);
			this.Controls.Add(this.panel1);
			this.Margin = new System.Windows.Forms.Padding(3, 8, 3, 8);
			this.Name = "Iwm2ControlTemplatesDesfireAuth";
			this.Size = new System.Drawing.Size(735, 204);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.eKeyNumber)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Designer-created controls; the names prefixed cb and e are the ones read and written by
		/// the render and save logic.
		/// </summary>
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.CheckBox cbKeyInSE;
		private System.Windows.Forms.NumericUpDown eKeyNumber;
		private System.Windows.Forms.Label lbKeyNumber;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbAuthMode;
		private System.Windows.Forms.CheckBox cbKeyDiversification;
		private System.Windows.Forms.TextBox eSystemId;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox eKeyValue;
		private System.Windows.Forms.Label lbKeyHint;
	}
}
