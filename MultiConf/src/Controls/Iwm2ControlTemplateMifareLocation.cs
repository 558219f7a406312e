/*
 * Edits where a MIFARE read takes its data, stored under tag 3 as five bytes: two AID bytes, a
 * block number, a byte offset and a bit offset. Two zero AID bytes mean block mode and anything
 * else means AID mode, and the field for the other mode is disabled. Rendering acts only on a
 * five-byte value, while saving always builds all five bytes from the controls. The MIFARE Classic
 * template embeds this control, and every edit here calls the inherited SaveValue.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VeldaNix.LibCs;

namespace MultiConf.Controls
{
	public class Iwm2ControlTemplateMifareLocation : Iwm2ControlTemplateAbstract
	{
		private const byte TemplateTag = 3;

		private IContainer components;
		private RadioButton rbBlock;
		private NumericUpDown eBlock;
		private RadioButton rbAid;
		private NumericUpDown eAid;
		private Label label1;
		private Label label2;
		private Label lbByteOffset;
		private NumericUpDown eByteOffset;
		private Label label13;
		private Label lbBitOffset;
		private NumericUpDown eBitOffset;
		private Panel pApdus;
		private Label label19;
		private Panel pTitle;

		public Iwm2ControlTemplateMifareLocation()
		{
			InitializeComponent();
		}

		protected override void ControlRenderValue()
		{
			byte[] value = defines.TemplateGet(registers, template, TemplateTag, type);
			if ((value != null) && (value.Length == 5))
			{
				// An AID of 0000 is therefore stored exactly like block mode and reads back as a
				// block.
				if ((value[0] == 0) && (value[1] == 0))
				{
					rbBlock.Checked = true;
					eBlock.Enabled = true;
					eAid.Enabled = false;

					eBlock.Value = value[2];
				}
				else
				{
					rbAid.Checked = true;
					eBlock.Enabled = false;
					eAid.Enabled = true;

					// Gives four lowercase hex digits, so bytes 01 A3 become "01a3".
					eAid.Text = String.Format("{0:x02}", value[0]) + String.Format("{0:x02}", value[1]);
				}

				byte byteOffset = value[3];
				// Offsets outside the control ranges (byte 0–239, bit 0–7) leave the current value
				// in place.
				if ((byteOffset >= eByteOffset.Minimum) && (byteOffset <= eByteOffset.Maximum))
					eByteOffset.Value = byteOffset;

				byte bitOffset = value[4];
				if ((bitOffset >= eBitOffset.Minimum) && (bitOffset <= eBitOffset.Maximum))
					eBitOffset.Value = bitOffset;
			}
		}

		protected override void ControlSaveValue()
		{
			byte[] value = new byte[5];

			if (rbBlock.Checked)
			{
				value = new byte[5];

				value[0] = 0x00;
				value[1] = 0x00;

				value[2] = (byte)eBlock.Value;
			}
			else if (rbAid.Checked)
			{
				value = new byte[5];
				byte[] aid;

				// Odd-length text is padded with a leading "0" so it parses as whole bytes. "1A3"
				// becomes 01 A3, and "7" becomes the single byte 07, stored as 00 07. Any parse
				// result other than one or two bytes stores 00 00.
				if (eAid.Text.Length % 2 == 0)
					aid = BinConvert.HexToBytes(eAid.Text);
				else
					aid = BinConvert.HexToBytes("0" + eAid.Text);

				switch (aid.Length)
				{
					case 1:
						value[0] = 0x00;
						value[1] = aid[0];
						break;

					case 2:
						value[0] = aid[0];
						value[1] = aid[1];
						break;

					default:
						value[0] = 0x00;
						value[1] = 0x00;
						break;
				}

				value[2] = 0x00;
			}

			value[3] = (byte)eByteOffset.Value;

			value[4] = (byte)eBitOffset.Value;

			// A failure while writing is shown, so an edit is not lost without notice.
			try
			{
				defines.TemplateSet(registers, template, TemplateTag, value);
			}
			catch (Exception E)
			{
				MessageBox.Show(this, T._("An exception has occured: {0}", E.Message));
			}
		}

		/// <summary>
		/// Both radio buttons sit in pApdus, so checking AID unchecks block, and this handler then
		/// runs to switch which field is enabled.
		/// </summary>
		private void rbBlock_CheckedChanged(object sender, EventArgs e)
		{
			eBlock.Enabled = rbBlock.Checked;
			eAid.Enabled = rbAid.Checked;
			SaveValue();
		}

		private void Iwm2ControlTemplateMifareLocationValidating(object sender, CancelEventArgs e)
		{
			SaveValue();
		}

		private void EBlockValueChanged(object sender, EventArgs e)
		{
			SaveValue();
		}

		private void RbAidCheckedChanged(object sender, EventArgs e)
		{
			SaveValue();
		}

		private void EAidValueChanged(object sender, EventArgs e)
		{
			SaveValue();
		}

		private void EByteOffsetValueChanged(object sender, EventArgs e)
		{
			SaveValue();
		}

		private void EBitOffsetValueChanged(object sender, EventArgs e)
		{
			SaveValue();
		}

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

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Iwm2ControlTemplateMifareLocation));
			this.pTitle = new System.Windows.Forms.Panel();
			this.label19 = new System.Windows.Forms.Label();
			this.pApdus = new System.Windows.Forms.Panel();
			this.eBitOffset = new System.Windows.Forms.NumericUpDown();
			this.lbBitOffset = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.eByteOffset = new System.Windows.Forms.NumericUpDown();
			this.lbByteOffset = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.eAid = new System.Windows.Forms.NumericUpDown();
			this.rbAid = new System.Windows.Forms.RadioButton();
			this.eBlock = new System.Windows.Forms.NumericUpDown();
			this.rbBlock = new System.Windows.Forms.RadioButton();
			this.pTitle.SuspendLayout();
			this.pApdus.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.eBitOffset)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.eByteOffset)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.eAid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.eBlock)).BeginInit();
			this.SuspendLayout();
			// 
			// pTitle
			// 
			this.pTitle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(174)))), ((int)(((byte)(141)))), ((int)(((byte)(128)))));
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
			// pApdus
			// 
			this.pApdus.Controls.Add(this.eBitOffset);
			this.pApdus.Controls.Add(this.lbBitOffset);
			this.pApdus.Controls.Add(this.label13);
			this.pApdus.Controls.Add(this.eByteOffset);
			this.pApdus.Controls.Add(this.lbByteOffset);
			this.pApdus.Controls.Add(this.label2);
			this.pApdus.Controls.Add(this.label1);
			this.pApdus.Controls.Add(this.eAid);
			this.pApdus.Controls.Add(this.rbAid);
			this.pApdus.Controls.Add(this.eBlock);
			this.pApdus.Controls.Add(this.rbBlock);
			resources.ApplyResources(this.pApdus, "pApdus");
			this.pApdus.Name = "pApdus";
			// 
			// eBitOffset
			// 
			resources.ApplyResources(this.eBitOffset, "eBitOffset");
			this.eBitOffset.Maximum = new decimal(new int[] {
            7,
            0,
            0,
            0});
			this.eBitOffset.Name = "eBitOffset";
			this.eBitOffset.ValueChanged += new System.EventHandler(this.EBitOffsetValueChanged);
			// 
			// lbBitOffset
			// 
			resources.ApplyResources(this.lbBitOffset, "lbBitOffset");
			this.lbBitOffset.Name = "lbBitOffset";
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(10)))), ((int)(((byte)(29)))));
			this.label13.Name = "label13";
			// 
			// eByteOffset
			// 
			resources.ApplyResources(this.eByteOffset, "eByteOffset");
			this.eByteOffset.Maximum = new decimal(new int[] {
            239,
            0,
            0,
            0});
			this.eByteOffset.Name = "eByteOffset";
			this.eByteOffset.ValueChanged += new System.EventHandler(this.EByteOffsetValueChanged);
			// 
			// lbByteOffset
			// 
			resources.ApplyResources(this.lbByteOffset, "lbByteOffset");
			this.lbByteOffset.Name = "lbByteOffset";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// eAid
			// 
			this.eAid.Hexadecimal = true;
			resources.ApplyResources(this.eAid, "eAid");
			this.eAid.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
			this.eAid.Name = "eAid";
			this.eAid.ValueChanged += new System.EventHandler(this.EAidValueChanged);
			// 
			// rbAid
			// 
			resources.ApplyResources(this.rbAid, "rbAid");
			this.rbAid.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(10)))), ((int)(((byte)(29)))));
			this.rbAid.Name = "rbAid";
			this.rbAid.UseVisualStyleBackColor = true;
			this.rbAid.CheckedChanged += new System.EventHandler(this.RbAidCheckedChanged);
			// 
			// eBlock
			// 
			resources.ApplyResources(this.eBlock, "eBlock");
			this.eBlock.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.eBlock.Name = "eBlock";
			this.eBlock.ValueChanged += new System.EventHandler(this.EBlockValueChanged);
			// 
			// rbBlock
			// 
			resources.ApplyResources(this.rbBlock, "rbBlock");
			this.rbBlock.Checked = true;
			this.rbBlock.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(10)))), ((int)(((byte)(29)))));
			this.rbBlock.Name = "rbBlock";
			this.rbBlock.TabStop = true;
			this.rbBlock.UseVisualStyleBackColor = true;
			this.rbBlock.CheckedChanged += new System.EventHandler(this.rbBlock_CheckedChanged);
			// 
			// Iwm2ControlTemplateMifareLocation
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pApdus);
			this.Controls.Add(this.pTitle);
			this.Name = "Iwm2ControlTemplateMifareLocation";
			this.Validating += new System.ComponentModel.CancelEventHandler(this.Iwm2ControlTemplateMifareLocationValidating);
			this.pTitle.ResumeLayout(false);
			this.pTitle.PerformLayout();
			this.pApdus.ResumeLayout(false);
			this.pApdus.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.eBitOffset)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.eByteOffset)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.eAid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.eBlock)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
