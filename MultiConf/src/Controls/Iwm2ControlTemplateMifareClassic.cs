/*
 * Edits the key setting of a MIFARE Classic read template under tag 5. It also hosts a location
 * editor and an output-format editor, which get the same context and are rendered and saved after
 * the key. The stored value selects the mode by its length: seven bytes mean an explicit key (byte
 * 0 holds flags, bytes 1–6 hold the key), one byte means a key index, and no value means
 * automatic. Clicks, key presses, spin changes and Validating all call the inherited SaveValue, so
 * the stored value follows each edit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VeldaNix.LibCs;

namespace MultiConf.Controls
{
	public class Iwm2ControlTemplateMifareClassic : Iwm2ControlTemplateAbstract 
	{
		private const byte TemplateTag = 5;

		#region private
		private IContainer components;
		private Label lbType;
		#endregion
		private RadioButton rbKeyA;
		private RadioButton rbKeyB;
		private Iwm2ControlTemplatesOutputFormat controlTemplatesOutputFormat1;
		private RadioButton rbKeyValue;
		private CheckBox cbKeyTypeB;
		private RadioButton rbKeyIndex;
		private NumericUpDown eKeyIndex;
		private RadioButton rbKeyAuto;
		private TextBox eKeyValue;
		private Panel panel2;
		private Label label20;
		private Panel panel1;
		private Iwm2ControlTemplateMifareLocation controlTemplateMifareLocation1;

		public Iwm2ControlTemplateMifareClassic()
		{
			InitializeComponent();
		}

		protected override void ControlRenderValue()
		{
			byte[] key = defines.TemplateGet(registers, template, TemplateTag, type);
			if (key != null)
			{
				if (key.Length == 7)
				{
					// Bit 0x80 of byte 0 marks key B, and the other bits of that byte are ignored
					// here.
					if ((key[0] & 0x80) == 0x80)
						cbKeyTypeB.Checked = true;
					else
						cbKeyTypeB.Checked = false;
					rbKeyValue.Checked = true;
					// This converts the 6 key bytes after byte 0 into hex. Example: 00 A0A1A2A3A4A5
					// shows "A0A1A2A3A4A5".
					eKeyValue.Text = BinConvert.ToHex(key, 1, 6);
				}
				else if (key.Length == 1)
				{
					rbKeyIndex.Checked = true;
					eKeyIndex.Value = key[0];
				}
			}
			else
			{
				rbKeyAuto.Checked = true;
			}

			controlTemplateMifareLocation1.Prepare(defines, type, template, registers, options);
			controlTemplateMifareLocation1.RenderValue();

			controlTemplatesOutputFormat1.Prepare(defines, type, template, registers, options);
			controlTemplatesOutputFormat1.RenderValue();
		}

		protected override void ControlSaveValue()
		{
			byte[] dataKey;

			// When automatic is selected the tag is cleared, which is what renders as automatic.
			if (rbKeyValue.Checked)
			{
				dataKey = new byte[7];
				dataKey[0] = 0;
				if (cbKeyTypeB.Checked)
					dataKey[0] |= 0x80;

				// Only a 12-character entry is parsed and written, and any other length leaves the
				// stored key unchanged. For example, key B checked with "A0A1A2A3A4A5" stores 80
				// A0 A1 A2 A3 A4 A5.
				if (eKeyValue.Text.Length == 12)
				{
					// If the hex parse throws, TemplateSet is skipped and a message is shown
					// instead.
					try
					{
						byte[] key = BinConvert.HexToBytes(eKeyValue.Text);
						if ((key != null) && (key.Length == 0x06))
						{
							for (int i = 0; i < 0x06; i++)
								dataKey[1 + i] = key[i];
						}

						defines.TemplateSet(registers, template, TemplateTag, dataKey);
					}
					catch (Exception)
					{
						MessageBox.Show("Error, invalid key value");
					}
				}
			}
			else if (rbKeyIndex.Checked)
			{
				// Index mode stores one byte, from 0 to 15 by the spin box range.
				dataKey = new byte[1];
				dataKey[0] = (byte)eKeyIndex.Value;
				defines.TemplateSet(registers, template, TemplateTag, dataKey);
			}
			else if (rbKeyAuto.Checked)
			{
				defines.TemplateClear(registers, template, TemplateTag);
			}

			controlTemplateMifareLocation1.SaveValue();
			controlTemplatesOutputFormat1.SaveValue();
		}

		private void Iwm2ControlTemplateMifareClassicValidating(object sender, CancelEventArgs e)
		{
			SaveValue();
		}

		/// <summary>
		/// CheckedChanged fires on both checking and unchecking, so leaving explicit-key mode also
		/// saves.
		/// </summary>
		private void RbKeyValueCheckedChanged(object sender, EventArgs e)
		{
			eKeyValue.Focus();
			SaveValue();
		}

		/// <summary>
		/// KeyPress fires before the typed character reaches Text, so the KeyUp handler below saves
		/// again with the updated text. Both handlers switch to explicit-key mode first.
		/// </summary>
		private void EKeyValueKeyPress(object sender, KeyPressEventArgs e)
		{
			if (!rbKeyValue.Checked)
				rbKeyValue.Checked = true;

			SaveValue();
		}

		private void RbKeyIndexClick(object sender, EventArgs e)
		{
			SaveValue();
		}

		private void RbKeyAutoClick(object sender, EventArgs e)
		{
			SaveValue();
		}

		private void RbKeyAClick(object sender, EventArgs e)
		{
			SaveValue();
		}

		private void RbKeyBClick(object sender, EventArgs e)
		{
			SaveValue();
		}

		private void EKeyIndexValueChanged(object sender, EventArgs e)
		{
			SaveValue();
		}

		private void CbKeyTypeBClick(object sender, EventArgs e)
		{
			SaveValue();
		}

		private void EKeyValueKeyUp(object sender, KeyEventArgs e)
		{
			if (!rbKeyValue.Checked)
				rbKeyValue.Checked = true;

			SaveValue();
		}

		#region // DISPOSE // INITIALIZE COMPONENT
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Iwm2ControlTemplateMifareClassic));
			this.controlTemplateMifareLocation1 = new MultiConf.Controls.Iwm2ControlTemplateMifareLocation();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label20 = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.lbType = new System.Windows.Forms.Label();
			this.rbKeyB = new System.Windows.Forms.RadioButton();
			this.rbKeyA = new System.Windows.Forms.RadioButton();
			this.eKeyValue = new System.Windows.Forms.TextBox();
			this.rbKeyAuto = new System.Windows.Forms.RadioButton();
			this.eKeyIndex = new System.Windows.Forms.NumericUpDown();
			this.rbKeyIndex = new System.Windows.Forms.RadioButton();
			this.cbKeyTypeB = new System.Windows.Forms.CheckBox();
			this.rbKeyValue = new System.Windows.Forms.RadioButton();
			this.controlTemplatesOutputFormat1 = new MultiConf.Controls.Iwm2ControlTemplatesOutputFormat();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.eKeyIndex)).BeginInit();
			this.SuspendLayout();
			// 
			// controlTemplateMifareLocation1
			// 
			resources.ApplyResources(this.controlTemplateMifareLocation1, "controlTemplateMifareLocation1");
			this.controlTemplateMifareLocation1.BackColor = System.Drawing.Color.White;
			this.controlTemplateMifareLocation1.Name = "controlTemplateMifareLocation1";
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(174)))), ((int)(((byte)(141)))), ((int)(((byte)(128)))));
			this.panel1.Controls.Add(this.label20);
			this.panel1.Name = "panel1";
			// 
			// label20
			// 
			resources.ApplyResources(this.label20, "label20");
			this.label20.ForeColor = System.Drawing.Color.White;
			this.label20.Name = "label20";
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Controls.Add(this.lbType);
			this.panel2.Controls.Add(this.rbKeyB);
			this.panel2.Controls.Add(this.rbKeyA);
			this.panel2.Controls.Add(this.eKeyValue);
			this.panel2.Controls.Add(this.rbKeyAuto);
			this.panel2.Controls.Add(this.eKeyIndex);
			this.panel2.Controls.Add(this.rbKeyIndex);
			this.panel2.Controls.Add(this.cbKeyTypeB);
			this.panel2.Controls.Add(this.rbKeyValue);
			this.panel2.Name = "panel2";
			// 
			// lbType
			// 
			resources.ApplyResources(this.lbType, "lbType");
			this.lbType.Name = "lbType";
			// 
			// rbKeyB
			// 
			resources.ApplyResources(this.rbKeyB, "rbKeyB");
			this.rbKeyB.Name = "rbKeyB";
			this.rbKeyB.TabStop = true;
			this.rbKeyB.UseVisualStyleBackColor = true;
			this.rbKeyB.Click += new System.EventHandler(this.RbKeyBClick);
			// 
			// rbKeyA
			// 
			resources.ApplyResources(this.rbKeyA, "rbKeyA");
			this.rbKeyA.Name = "rbKeyA";
			this.rbKeyA.TabStop = true;
			this.rbKeyA.UseVisualStyleBackColor = true;
			this.rbKeyA.Click += new System.EventHandler(this.RbKeyAClick);
			// 
			// eKeyValue
			// 
			resources.ApplyResources(this.eKeyValue, "eKeyValue");
			this.eKeyValue.Name = "eKeyValue";
			this.eKeyValue.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.EKeyValueKeyPress);
			this.eKeyValue.KeyUp += new System.Windows.Forms.KeyEventHandler(this.EKeyValueKeyUp);
			// 
			// rbKeyAuto
			// 
			resources.ApplyResources(this.rbKeyAuto, "rbKeyAuto");
			this.rbKeyAuto.Checked = true;
			this.rbKeyAuto.Name = "rbKeyAuto";
			this.rbKeyAuto.TabStop = true;
			this.rbKeyAuto.UseVisualStyleBackColor = true;
			this.rbKeyAuto.Click += new System.EventHandler(this.RbKeyAutoClick);
			// 
			// eKeyIndex
			// 
			resources.ApplyResources(this.eKeyIndex, "eKeyIndex");
			this.eKeyIndex.Maximum = new decimal(new int[] {
            15,
            0,
            0,
            0});
			this.eKeyIndex.Name = "eKeyIndex";
			this.eKeyIndex.ValueChanged += new System.EventHandler(this.EKeyIndexValueChanged);
			// 
			// rbKeyIndex
			// 
			resources.ApplyResources(this.rbKeyIndex, "rbKeyIndex");
			this.rbKeyIndex.Name = "rbKeyIndex";
			this.rbKeyIndex.UseVisualStyleBackColor = true;
			this.rbKeyIndex.Click += new System.EventHandler(this.RbKeyIndexClick);
			// 
			// cbKeyTypeB
			// 
			resources.ApplyResources(this.cbKeyTypeB, "cbKeyTypeB");
			this.cbKeyTypeB.Name = "cbKeyTypeB";
			this.cbKeyTypeB.UseVisualStyleBackColor = true;
			this.cbKeyTypeB.Click += new System.EventHandler(this.CbKeyTypeBClick);
			// 
			// rbKeyValue
			// 
			resources.ApplyResources(this.rbKeyValue, "rbKeyValue");
			this.rbKeyValue.Name = "rbKeyValue";
			this.rbKeyValue.UseVisualStyleBackColor = true;
			this.rbKeyValue.CheckedChanged += new System.EventHandler(this.RbKeyValueCheckedChanged);
			// 
			// controlTemplatesOutputFormat1
			// 
			resources.ApplyResources(this.controlTemplatesOutputFormat1, "controlTemplatesOutputFormat1");
			this.controlTemplatesOutputFormat1.BackColor = System.Drawing.Color.White;
			this.controlTemplatesOutputFormat1.Name = "controlTemplatesOutputFormat1";
			// 
			// Iwm2ControlTemplateMifareClassic
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.controlTemplatesOutputFormat1);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.controlTemplateMifareLocation1);
			this.Name = "Iwm2ControlTemplateMifareClassic";
			this.Validating += new System.ComponentModel.CancelEventHandler(this.Iwm2ControlTemplateMifareClassicValidating);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.eKeyIndex)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
