/*
 * Edits one reader template in two variants, retail and office, each stored as byte entries read
 * and written through defines.TemplateGet, TemplateSet and TemplateClear on the shared registers
 * and template. ControlRenderValue picks the variant from whether entry 0x05 holds bytes, fills
 * the matching panel from the stored entries, then prepares and renders the embedded output-format
 * control. ControlSaveValue packs the chosen variant's inputs back into entries and then saves the
 * output-format control. One offset and shift group is moved between the two panels, and most
 * input events call the base SaveValue so edits are written at once.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using System.Text;
using VeldaNix.LibCs;
using VeldaNix.PCSC;
using VeldaNix.SmartReader.Config;
using VeldaNix.SmartReader.NortaVexV2;
using MultiConf.Classes;

namespace MultiConf.Controls
{
    /// <summary>
    /// Uses defines, registers, template, type and options without declaring them, so they must be
    /// set up through the base class before rendering or saving.
    /// </summary>
    public class Iwm2ControlTemplateOrangeNfc : Iwm2ControlTemplateAbstract
	{
		private System.ComponentModel.IContainer components;
        private Panel pnlTemplateType;
        private Panel pTitle;
        private ComboBox cbField;
        private TextBox eID;
        private Label label1;
        private Label label11;
        private Label label19;
        private Label label2;
        private ComboBox cbReturnValue;
        private GroupBox groupBox1;
        private RadioButton rbTrailingZeroesDo;
        private RadioButton rbTrailingZeroesDont;
        private Label label3;
        private RadioButton rbTypeRetail;
        private RadioButton rbTypeOffice;
        private Panel pnlRetail;
        private Panel pnlOffice;
        private RadioButton rbAuthAes;
        private RadioButton rbNoAuth;
        private GroupBox grpAuth;
        private Label label4;
        private Panel panel1;
        private Label label5;
        private Panel panel2;
        private Label label6;
        /// <summary>
        /// Shift value stored as the last byte of entry 0x03 in both variants; the designer caps it
        /// at 7.
        /// </summary>
        private NumericUpDown eShitBits;
        private Label label7;
        /// <summary>
        /// Its maximum is switched per variant, 10 for office and 255 for retail, by the render
        /// methods before a stored value is loaded.
        /// </summary>
        private NumericUpDown eByteOffset;
        private Label label8;
        private Label label14;
        private TextBox txtMasterKey;
        private Label label15;
        private Label label12;
        private TextBox txtZoneId;
        private Label label13;
        private Label label9;
        private TextBox txtApplicationId;
        private Label label10;
        /// <summary>
        /// Holds the offset and shift inputs; it has one parent at a time and is moved into
        /// whichever variant panel is shown.
        /// </summary>
        private GroupBox grpOptions;
        private Iwm2ControlTemplatesOutputFormat controlTemplatesOutputFormat1;

        /// <summary>
        /// Only decides which panel is rendered; it is never stored itself.
        /// </summary>
        private enum templateType
        {
            Retail,
            Office
        }

        public Iwm2ControlTemplateOrangeNfc()
            : base()
		{
			InitializeComponent();
		}
		
        /// <summary>
        /// Any non-empty entry 0x05 means office; a missing or zero-length entry falls back to
        /// retail, so an unset template opens as retail.
        /// </summary>
        private templateType determineTemplateType()
        {
            byte[] office = defines.TemplateGet(registers, template, 0x05, type);

            if (office != null && office.Length > 0)
            {
                return templateType.Office;
            }
            else
            {
                return templateType.Retail;
            }
        }

        public void renderForOfficeTemplate()
        {
            pnlOffice.Visible = true;
            pnlRetail.Visible = false;

            // Moving the one group keeps a single pair of inputs, which is why both save methods
            // read eByteOffset and eShitBits directly.
            pnlRetail.Controls.Remove(grpOptions);
            pnlOffice.Controls.Add(grpOptions);

            grpOptions.Parent = this.pnlOffice;
            grpOptions.Location = new System.Drawing.Point(10, 132);

            grpOptions.Visible = true;

            // Set before loading, so the clamp below compares against 10.
            eByteOffset.Maximum = 10;

            byte[] off_return_value = defines.TemplateGet(registers, template, 0x03, type);

            // Office layout of entry 0x03: byte 0 is the authentication flag (zero means none),
            // byte 1 the offset, byte 2 the shift. A shorter entry leaves the later inputs as they
            // were; too large values are clamped, e.g. a stored offset of 25 shows as 10.
            if (off_return_value != null)
            {
                if(off_return_value.Length >= 1) {					
					if(off_return_value[0] == 0x00) {
						rbNoAuth.Checked = true;
					} else {
						rbAuthAes.Checked = true;
					}
				}
				
				if (off_return_value.Length >= 2) {
					if (off_return_value[1] > eByteOffset.Maximum) {
						off_return_value[1] = (byte) eByteOffset.Maximum;
					}
					eByteOffset.Value = off_return_value[1];
				}

				if (off_return_value.Length >= 3) {
					if (off_return_value[2] > eShitBits.Maximum) {
						off_return_value[2] = (byte) eShitBits.Maximum;
					}
					eShitBits.Value = off_return_value[2];
				}
            }

            // Application, zone and key entries are shown as hex; a missing entry leaves the box's
            // earlier text.
            byte[] appId = defines.TemplateGet(registers, template, 0x05, type);

            if (appId != null)
            {
                txtApplicationId.Text = BinConvert.ToHex(appId);
            }
			

            byte[] zoneId = defines.TemplateGet(registers, template, 0x06, type);

            if (zoneId != null)
            {
                txtZoneId.Text = BinConvert.ToHex(zoneId);
            }


            byte[] masterKey = defines.TemplateGet(registers, template, 0x07, type);

            if(masterKey != null) {
                txtMasterKey.Text = BinConvert.ToHex(masterKey);
            }
            // Runs after the auth radio is set, so the key box is enabled only when AES is
            // checked.
            setMasterKeyUIFields();
        }

        private void setMasterKeyUIFields() {
            txtMasterKey.Enabled = rbAuthAes.Checked;
        }

        /// <summary>
        /// Wired to both authentication radios.
        /// </summary>
        private void officeAuthTypeClick(object sender, EventArgs e)
        {
            setMasterKeyUIFields();
        }

        public void renderForRetailTemplate()
        {
            pnlOffice.Visible = false;
            pnlRetail.Visible = true;

            pnlOffice.Controls.Remove(this.grpOptions);
            pnlRetail.Controls.Add(this.grpOptions);

            grpOptions.Parent = this.pnlRetail;
            grpOptions.Location = new System.Drawing.Point(389, 139);

            grpOptions.Visible = true;

            // Retail allows the full byte range for the offset.
            eByteOffset.Maximum = 255;

            byte[] retail_value = defines.TemplateGet(registers, template, 0x03, type);
            
            if (retail_value != null)
            {
				// Retail layout of entry 0x03: bytes 0 to 3 are the ID, byte 4 packs the options,
				// byte 5 is the offset and byte 6 the shift.
				if (retail_value.Length >= 4)
				{
					eID.Text = BinConvert.ToHex(retail_value, 0, 4);
				}

                if (retail_value.Length >= 5)
                {
                    // The low three bits pick the field: 0x01, 0x02 and 0x04 map to items 0, 1 and
                    // 2; any other pattern keeps the current selection.
                    switch (retail_value[4] & 0x07)
                    {
                        case 0x01:
                            cbField.SelectedIndex = 0;
                            break;
                        case 0x02:
                            cbField.SelectedIndex = 1;
                            break;
                        case 0x04:
                            cbField.SelectedIndex = 2;
                            break;
                        default:
                            break;
                    }

                    // Both radios are cleared first, then exactly one is set from bit 0x08.
                    rbTrailingZeroesDont.Checked = false;
                    rbTrailingZeroesDo.Checked = false;

                    if ((retail_value[4] & 0x08) > 0)
                    {
                        rbTrailingZeroesDo.Checked = true;
                    }
                    else
                    {
                        rbTrailingZeroesDont.Checked = true;
                    }

                    // The high nibble picks the return value: 0 to item 0, 1 to item 1, 0xF to
                    // item 2. For example byte 4 of 0x1A gives field item 1, trailing zeroes on
                    // and return item 1.
                    switch (retail_value[4] >> 4)
                    {
                        case 0x0:
                            cbReturnValue.SelectedIndex = 0;
                            break;
                        case 0x01:
                            cbReturnValue.SelectedIndex = 1;
                            break;
                        case 0x0F:
                            cbReturnValue.SelectedIndex = 2;
                            break;
                        default:
                            break;
                    }

                }

                if (retail_value.Length >= 6)
                {
                    eByteOffset.Value = retail_value[5];
                }

                if (retail_value.Length >= 7)
                {
                    eShitBits.Value = retail_value[6];
                }
            }
        }

        protected override void ControlRenderValue()
        {
            // The variant radio is set here so the next ControlSaveValue writes the same variant
            // that was read.
            switch (determineTemplateType())
            {
                case templateType.Office:
                    renderForOfficeTemplate();
                    rbTypeOffice.Checked = true;
					break;
				default:
                    renderForRetailTemplate();
                    rbTypeRetail.Checked = true;
                    break;
            }
			
			
			// Prepare hands the shared configuration to the output-format control and is called
			// before its RenderValue.
			controlTemplatesOutputFormat1.Prepare(defines, type, template, registers, options);
			controlTemplatesOutputFormat1.RenderValue();
        }

        public void saveValuesFromRetailTemplate()
        {
            byte[] retail_value = new byte[7];

            // An invalid ID ends the save before any entry is touched. The message box appears
            // only once the box holds its full length, so while typing, each KeyUp save just turns
            // the box red.
            if (MultiConfUtils.isKeyValid(eID.Text, eID.MaxLength) == false)
            {
                if (eID.Text.Length == eID.MaxLength)
                {
                    MessageBox.Show(this,
                        T._("Invalid key"),
                        T._("Please correct your inputs"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
                eID.BackColor = System.Drawing.Color.Red;
                return;
            }

            eID.BackColor = System.Drawing.SystemColors.Window;

            byte[] ID = BinConvert.HexToBytes(eID.Text);

            // At most four bytes are copied; a shorter ID leaves the remaining bytes zero.
            for (int i = 0; i < ID.Length && i < 4; i++)
            {
                retail_value[i] = ID[i];
            }

            // An unselected list (index -1) falls into default and stores field 0x01.
            switch (cbField.SelectedIndex)
            {
                case 0:
                default:
                    retail_value[4] = 0x01;
                    break;

                case 1:
                    retail_value[4] = 0x02;
                    break;

                case 2:
                    retail_value[4] = 0x04;
                    break;
            }

            if (rbTrailingZeroesDo.Checked)
            {
				retail_value[4]	|= 0x08;
            }
            else
            {
				retail_value[4]	&= 0xF7;
            }

            // Worked example: field item 1, trailing zeroes on and return item 2 give 0x02 | 0x08
            // | 0xF0 = 0xFA. With no return selection the high nibble stays zero.
            if(cbReturnValue.SelectedIndex != -1) {
				
				switch(cbReturnValue.SelectedIndex) {
					case 0: retail_value[4] &= 0x0F;
						break;
					case 1: retail_value[4] |= 0x00 | 0x10;
						break;
					case 2: retail_value[4] |= 0xF0;
						break;
				}
			}
            
            // Both maxima are at most 255, so the casts keep the value.
            retail_value[5] = (byte)eByteOffset.Value;
			retail_value[6] = (byte)eShitBits.Value;

            // Entry 0x01 is cleared in both modes before entry 0x03 is written. The office
            // entries 0x05 to 0x07 are cleared too, since an entry 0x05 reads back as office.
            defines.TemplateClear(registers, template, 0x01);
            defines.TemplateSet(registers, template, 0x03, retail_value);
            for (byte i = 0x05; i <= 0x07; i++)
                defines.TemplateClear(registers, template, i);
        }

        /// <summary>
        /// Entry 0x03 is written before any ID check, so a failing check still stores the auth and
        /// options bytes, and every entry after the failing field keeps its earlier content.
        /// </summary>
        public void saveValuesFromOfficeTemplate()
        {
            byte[] off_return_value = new byte[3];
			
			// Byte 0 stays 0 for no authentication and becomes 1 for AES, matching the zero test
			// in renderForOfficeTemplate.
			if (rbAuthAes.Checked) {
				off_return_value[0] = 0x01;
			}
			
            off_return_value[1] = (byte)eByteOffset.Value;
			off_return_value[2] = (byte)eShitBits.Value;

			defines.TemplateClear(registers, template, 0x01);
			defines.TemplateSet(registers, template, 0x03, off_return_value);



            if (MultiConfUtils.isKeyValid(txtApplicationId.Text, txtApplicationId.MaxLength) == false)
            {
                if (txtApplicationId.Text.Length == txtApplicationId.MaxLength)
                {
                    MessageBox.Show(this,
                        T._("Invalid key"),
                        T._("Please correct your inputs"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
                txtApplicationId.BackColor = System.Drawing.Color.Red;
                return;
            }

            // The application ID is stored as 32 bytes, zero-padded after the typed bytes; the
            // zone ID below uses 6 bytes and the master key 16.
            byte[] applicationId = new byte[32];

            txtApplicationId.BackColor = System.Drawing.SystemColors.Window;

            byte[] aid = BinConvert.HexToBytes(txtApplicationId.Text);

            for (int i = 0; i < aid.Length && i < 32; i++)
            {
                applicationId[i] = aid[i];
            }

            defines.TemplateSet(registers, template, 0x05, applicationId);



            if (MultiConfUtils.isKeyValid(txtZoneId.Text, txtZoneId.MaxLength) == false)
            {
                if (txtZoneId.Text.Length == txtZoneId.MaxLength)
                {
                    MessageBox.Show(this,
                        T._("Invalid key"),
                        T._("Please correct your inputs"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
                txtZoneId.BackColor = System.Drawing.Color.Red;
                return;
            }

            byte[] zoneId = new byte[6];

            txtZoneId.BackColor = System.Drawing.SystemColors.Window;

            byte[] zid = BinConvert.HexToBytes(txtZoneId.Text);

            for (int i = 0; i < zid.Length && i < 6; i++)
            {
                zoneId[i] = zid[i];
            }

            defines.TemplateSet(registers, template, 0x06, zoneId);

            // The key is checked only with AES; without it null is passed for entry 0x07 instead
            // of a key.
            if(rbAuthAes.Checked) {
                if (MultiConfUtils.isKeyValid(txtMasterKey.Text, txtMasterKey.MaxLength) == false)
                {
                    if (txtMasterKey.Text.Length == txtMasterKey.MaxLength)
                    {
                        MessageBox.Show(this,
                            T._("Invalid key"),
                            T._("Please correct your inputs"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                    txtMasterKey.BackColor = System.Drawing.Color.Red;
                    return;
                }

                byte[] masterKey = new byte[16];

                txtMasterKey.BackColor = System.Drawing.SystemColors.Window;

                byte[] mky = BinConvert.HexToBytes(txtMasterKey.Text);

                for (int i = 0; i < mky.Length && i < 16; i++)
                {
                    masterKey[i] = mky[i];
                }

                defines.TemplateSet(registers, template, 0x07, masterKey);
			} else {
				defines.TemplateSet(registers, template, 0x07, null); 		
			}
        }

  		protected override void ControlSaveValue()
		{
			// The variant comes from the radio, not from the stored entries, so switching the
			// radio and saving rewrites the template in the new layout.
			if(rbTypeOffice.Checked) {
				saveValuesFromOfficeTemplate();
			} else {
				saveValuesFromRetailTemplate();
			}
            controlTemplatesOutputFormat1.SaveValue();
        }

        private void Iwm2ControlTemplateOrangeNfcValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Leaving the control saves, so values are written even if no single input event
            // fired.
            SaveValue();
        }

        private void EIDLeave(object sender, System.EventArgs e)
        {
            // Converting to bytes and back rewrites the box in the hex form BinConvert produces
            // before saving.
            byte[] ID = BinConvert.HexToBytes(eID.Text);
            eID.Text = BinConvert.ToHex(ID);

            SaveValue();
        }

        private void CbFieldSelectedValueChanged(object sender, System.EventArgs e)
        {
            SaveValue();
        }

        private void CbReturnValueSelectedValueChanged(object sender, System.EventArgs e)
        {
            SaveValue();
        }

        private void RbTrailingZeroesDontClick(object sender, System.EventArgs e)
        {
            SaveValue();
        }

        private void RbTrailingZeroesDoClick(object sender, System.EventArgs e)
        {
            SaveValue();
        }

        private void CbFieldSelectedIndexChanged(object sender, EventArgs e)
        {
            SaveValue();
        }

        private void CbReturnValueSelectedIndexChanged(object sender, EventArgs e)
        {
            SaveValue();
        }

        private void RbTrailingZeroesDontCheckedChanged(object sender, EventArgs e)
        {
            SaveValue();
        }

        private void RbTrailingZeroesDoCheckedChanged(object sender, EventArgs e)
        {
            SaveValue();
        }

        private void managePanelsTemplateType()
        {
            // Switching variant re-renders from the stored entries, not from the current inputs;
            // nothing is written until the next save.
            if (rbTypeOffice.Checked)
            {
                renderForOfficeTemplate();
            }
            else
            {
                renderForRetailTemplate();
            }
        }

        private void RbTypeRetailClick(object sender, EventArgs e)
        {
            managePanelsTemplateType();
        }

        private void RbTypeOfficeClick(object sender, EventArgs e)
        {
            managePanelsTemplateType();
        }

        /// <summary>
        /// Attached to KeyUp of every hex box, so each keystroke triggers a save and its
        /// validation.
        /// </summary>
        private void saveData(object sender, EventArgs e) {
            SaveValue();
        }

		#region "Functions for forms-designer"
        
        /// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
        {
            // Releases designer components only on explicit disposal, before the base class cleans
            // up.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Iwm2ControlTemplateOrangeNfc));
            this.pnlTemplateType = new System.Windows.Forms.Panel();
            this.pTitle = new System.Windows.Forms.Panel();
            this.label19 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.rbTypeOffice = new System.Windows.Forms.RadioButton();
            this.rbTypeRetail = new System.Windows.Forms.RadioButton();
            this.pnlOffice = new System.Windows.Forms.Panel();
            this.label14 = new System.Windows.Forms.Label();
            this.txtMasterKey = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.txtZoneId = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.txtApplicationId = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.grpAuth = new System.Windows.Forms.GroupBox();
            this.rbNoAuth = new System.Windows.Forms.RadioButton();
            this.rbAuthAes = new System.Windows.Forms.RadioButton();
            this.pnlRetail = new System.Windows.Forms.Panel();
            this.grpOptions = new System.Windows.Forms.GroupBox();
            this.eShitBits = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.eByteOffset = new System.Windows.Forms.NumericUpDown();
            this.label8 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbTrailingZeroesDo = new System.Windows.Forms.RadioButton();
            this.rbTrailingZeroesDont = new System.Windows.Forms.RadioButton();
            this.cbReturnValue = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cbField = new System.Windows.Forms.ComboBox();
            this.eID = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.controlTemplatesOutputFormat1 = new MultiConf.Controls.Iwm2ControlTemplatesOutputFormat();
            this.pnlTemplateType.SuspendLayout();
            this.pTitle.SuspendLayout();
            this.pnlOffice.SuspendLayout();
            this.panel2.SuspendLayout();
            this.grpAuth.SuspendLayout();
            this.pnlRetail.SuspendLayout();
            this.grpOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.eShitBits)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.eByteOffset)).BeginInit();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlTemplateType
            // 
            this.pnlTemplateType.Controls.Add(this.pTitle);
            this.pnlTemplateType.Controls.Add(this.label4);
            this.pnlTemplateType.Controls.Add(this.rbTypeOffice);
            this.pnlTemplateType.Controls.Add(this.rbTypeRetail);
            resources.ApplyResources(this.pnlTemplateType, "pnlTemplateType");
            this.pnlTemplateType.Name = "pnlTemplateType";
            // 
            // pTitle
            // 
            this.pTitle.BackColor = System.Drawing.Color.FromArgb(174, 141, 128);
            this.pTitle.Controls.Add(this.label19);
            resources.ApplyResources(this.pTitle, "pTitle");
            this.pTitle.Name = "pTitle";
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.ForeColor = System.Drawing.Color.White;
            this.label19.Name = "label19";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.ForeColor = System.Drawing.Color.FromArgb(216, 10, 29);
            this.label4.Name = "label4";
            // 
            // rbTypeOffice
            // 
            resources.ApplyResources(this.rbTypeOffice, "rbTypeOffice");
            this.rbTypeOffice.Name = "rbTypeOffice";
            this.rbTypeOffice.TabStop = true;
            this.rbTypeOffice.UseVisualStyleBackColor = true;
            this.rbTypeOffice.Click += new System.EventHandler(this.RbTypeOfficeClick);
            // 
            // rbTypeRetail
            // 
            resources.ApplyResources(this.rbTypeRetail, "rbTypeRetail");
            this.rbTypeRetail.Name = "rbTypeRetail";
            this.rbTypeRetail.TabStop = true;
            this.rbTypeRetail.UseVisualStyleBackColor = true;
            this.rbTypeRetail.Click += new System.EventHandler(this.RbTypeRetailClick);
            // 
            // pnlOffice
            // 
            this.pnlOffice.BackColor = System.Drawing.Color.White;
            this.pnlOffice.Controls.Add(this.label14);
            this.pnlOffice.Controls.Add(this.txtMasterKey);
            this.pnlOffice.Controls.Add(this.label15);
            this.pnlOffice.Controls.Add(this.label12);
            this.pnlOffice.Controls.Add(this.txtZoneId);
            this.pnlOffice.Controls.Add(this.label13);
            this.pnlOffice.Controls.Add(this.label9);
            this.pnlOffice.Controls.Add(this.txtApplicationId);
            this.pnlOffice.Controls.Add(this.label10);
            this.pnlOffice.Controls.Add(this.panel2);
            this.pnlOffice.Controls.Add(this.grpAuth);
            resources.ApplyResources(this.pnlOffice, "pnlOffice");
            this.pnlOffice.Name = "pnlOffice";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // txtMasterKey
            // 
            this.txtMasterKey.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            resources.ApplyResources(this.txtMasterKey, "txtMasterKey");
            this.txtMasterKey.Name = "txtMasterKey";
            this.txtMasterKey.KeyUp += new System.Windows.Forms.KeyEventHandler(this.saveData);
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // txtZoneId
            // 
            this.txtZoneId.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            resources.ApplyResources(this.txtZoneId, "txtZoneId");
            this.txtZoneId.Name = "txtZoneId";
            this.txtZoneId.KeyUp += new System.Windows.Forms.KeyEventHandler(this.saveData);
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // txtApplicationId
            // 
            this.txtApplicationId.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            resources.ApplyResources(this.txtApplicationId, "txtApplicationId");
            this.txtApplicationId.Name = "txtApplicationId";
            this.txtApplicationId.KeyUp += new System.Windows.Forms.KeyEventHandler(this.saveData);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.FromArgb(174, 141, 128);
            this.panel2.Controls.Add(this.label6);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.ForeColor = System.Drawing.Color.White;
            this.label6.Name = "label6";
            // 
            // grpAuth
            // 
            this.grpAuth.Controls.Add(this.rbNoAuth);
            this.grpAuth.Controls.Add(this.rbAuthAes);
            resources.ApplyResources(this.grpAuth, "grpAuth");
            this.grpAuth.Name = "grpAuth";
            this.grpAuth.TabStop = false;
            // 
            // rbNoAuth
            // 
            resources.ApplyResources(this.rbNoAuth, "rbNoAuth");
            this.rbNoAuth.Name = "rbNoAuth";
            this.rbNoAuth.TabStop = true;
            this.rbNoAuth.UseVisualStyleBackColor = true;
            this.rbNoAuth.Click += new System.EventHandler(this.officeAuthTypeClick);
            // 
            // rbAuthAes
            // 
            resources.ApplyResources(this.rbAuthAes, "rbAuthAes");
            this.rbAuthAes.Name = "rbAuthAes";
            this.rbAuthAes.TabStop = true;
            this.rbAuthAes.UseVisualStyleBackColor = true;
            this.rbAuthAes.Click += new System.EventHandler(this.officeAuthTypeClick);
            // 
            // pnlRetail
            // 
            this.pnlRetail.Controls.Add(this.grpOptions);
            this.pnlRetail.Controls.Add(this.panel1);
            this.pnlRetail.Controls.Add(this.label3);
            this.pnlRetail.Controls.Add(this.groupBox1);
            this.pnlRetail.Controls.Add(this.cbReturnValue);
            this.pnlRetail.Controls.Add(this.label2);
            this.pnlRetail.Controls.Add(this.cbField);
            this.pnlRetail.Controls.Add(this.eID);
            this.pnlRetail.Controls.Add(this.label1);
            this.pnlRetail.Controls.Add(this.label11);
            resources.ApplyResources(this.pnlRetail, "pnlRetail");
            this.pnlRetail.Name = "pnlRetail";
            // 
            // grpOptions
            // 
            this.grpOptions.Controls.Add(this.eShitBits);
            this.grpOptions.Controls.Add(this.label7);
            this.grpOptions.Controls.Add(this.eByteOffset);
            this.grpOptions.Controls.Add(this.label8);
            resources.ApplyResources(this.grpOptions, "grpOptions");
            this.grpOptions.Name = "grpOptions";
            this.grpOptions.TabStop = false;
            // 
            // eShitBits
            // 
            resources.ApplyResources(this.eShitBits, "eShitBits");
            this.eShitBits.Maximum = new decimal(new int[] {
            7,
            0,
            0,
            0});
            this.eShitBits.Name = "eShitBits";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // eByteOffset
            // 
            resources.ApplyResources(this.eByteOffset, "eByteOffset");
            this.eByteOffset.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.eByteOffset.Name = "eByteOffset";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(174, 141, 128);
            this.panel1.Controls.Add(this.label5);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.ForeColor = System.Drawing.Color.White;
            this.label5.Name = "label5";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbTrailingZeroesDo);
            this.groupBox1.Controls.Add(this.rbTrailingZeroesDont);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // rbTrailingZeroesDo
            // 
            resources.ApplyResources(this.rbTrailingZeroesDo, "rbTrailingZeroesDo");
            this.rbTrailingZeroesDo.Name = "rbTrailingZeroesDo";
            this.rbTrailingZeroesDo.TabStop = true;
            this.rbTrailingZeroesDo.UseVisualStyleBackColor = true;
            // 
            // rbTrailingZeroesDont
            // 
            resources.ApplyResources(this.rbTrailingZeroesDont, "rbTrailingZeroesDont");
            this.rbTrailingZeroesDont.Name = "rbTrailingZeroesDont";
            this.rbTrailingZeroesDont.TabStop = true;
            this.rbTrailingZeroesDont.UseVisualStyleBackColor = true;
            // 
            // cbReturnValue
            // 
            this.cbReturnValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbReturnValue.FormattingEnabled = true;
            this.cbReturnValue.Items.AddRange(new object[] {
            resources.GetString("cbReturnValue.Items"),
            resources.GetString("cbReturnValue.Items1"),
            resources.GetString("cbReturnValue.Items2")});
            resources.ApplyResources(this.cbReturnValue, "cbReturnValue");
            this.cbReturnValue.Name = "cbReturnValue";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cbField
            // 
            this.cbField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbField.FormattingEnabled = true;
            this.cbField.Items.AddRange(new object[] {
            resources.GetString("cbField.Items"),
            resources.GetString("cbField.Items1"),
            resources.GetString("cbField.Items2")});
            resources.ApplyResources(this.cbField, "cbField");
            this.cbField.Name = "cbField";
            // 
            // eID
            // 
            this.eID.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            resources.ApplyResources(this.eID, "eID");
            this.eID.Name = "eID";
            this.eID.KeyUp += new System.Windows.Forms.KeyEventHandler(this.saveData);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // controlTemplatesOutputFormat1
            // 
            this.controlTemplatesOutputFormat1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.controlTemplatesOutputFormat1, "controlTemplatesOutputFormat1");
            this.controlTemplatesOutputFormat1.Name = "controlTemplatesOutputFormat1";
            // 
            // Iwm2ControlTemplateOrangeNfc
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.controlTemplatesOutputFormat1);
            this.Controls.Add(this.pnlOffice);
            this.Controls.Add(this.pnlRetail);
            this.Controls.Add(this.pnlTemplateType);
            this.Name = "Iwm2ControlTemplateOrangeNfc";
            this.Validating += new System.ComponentModel.CancelEventHandler(this.Iwm2ControlTemplateOrangeNfcValidating);
            this.pnlTemplateType.ResumeLayout(false);
            this.pnlTemplateType.PerformLayout();
            this.pTitle.ResumeLayout(false);
            this.pTitle.PerformLayout();
            this.pnlOffice.ResumeLayout(false);
            this.pnlOffice.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.grpAuth.ResumeLayout(false);
            this.grpAuth.PerformLayout();
            this.pnlRetail.ResumeLayout(false);
            this.pnlRetail.PerformLayout();
            this.grpOptions.ResumeLayout(false);
            this.grpOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.eShitBits)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.eByteOffset)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
