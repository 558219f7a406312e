/*
 * Edits a memory-read template as three bytes (address, byte offset and bit offset) stored under
 * tag 3, alongside an embedded output-format control that is given the same defines, type,
 * template, registers and options. ControlRenderValue loads the bytes into the spin boxes, then
 * prepares and renders the nested control. ControlSaveValue packs the spin boxes back into the
 * value, then saves the nested control. Every spin box change, and the control's own Validating
 * event, calls the inherited SaveValue.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VeldaNix.LibCs;

namespace MultiConf.Controls
{
	public class Iwm2ControlTemplateMemory : Iwm2ControlTemplateAbstract 
	{
		private const byte TemplateTag = 3;

		private IContainer components;
		private Label lbByteOffset;
		private NumericUpDown eByteOffset;
		private Label lbBitOffset;
		private NumericUpDown eBitOffset;
		private Label label1;
		private Iwm2ControlTemplatesOutputFormat outputFormatCommonControl1;
		private Label label2;
		private NumericUpDown eAddress;
		private Panel pApdus;
		private Panel pTitle;
		private Label label19;
		private Label label12;

		public Iwm2ControlTemplateMemory()
		{
			InitializeComponent();
		}

		protected override void ControlRenderValue()
		{
			byte[] value = defines.TemplateGet(registers, template, TemplateTag, type);
			if (value != null)
			{
				// Each byte is applied only if it is present and inside its control's range
				// (address 0–255, byte offset 0–3, bit offset 0–7). For example, {0x10, 5, 2} sets
				// address 16 and bit 2, but leaves the byte offset unchanged because 5 exceeds 3.
				if (value.Length > 0)
				{
					if ((value[0] >= eAddress.Minimum) && (value[0] <= eAddress.Maximum))
						eAddress.Value = value[0];
				}

				if (value.Length > 1)
				{
					if ((value[1] >= eByteOffset.Minimum) && (value[1] <= eByteOffset.Maximum))
						eByteOffset.Value = value[1];
				}

				if (value.Length > 2)
				{
					if ((value[2] >= eBitOffset.Minimum) && (value[2] <= eBitOffset.Maximum))
						eBitOffset.Value = value[2];
				}
			}

			// Prepare is called first, so the nested control renders with this control's current
			// context.
			outputFormatCommonControl1.Prepare(defines, type, template, registers, options);
			outputFormatCommonControl1.RenderValue();
		}

		protected override void ControlSaveValue()
		{
			// All three bytes are always written, whatever length the stored value had, and the
			// casts cannot overflow because each control's maximum fits in a byte.
			byte[] value = new byte[3];
			value[0] = (byte)eAddress.Value;
			value[1] = (byte)eByteOffset.Value;
			value[2] = (byte)eBitOffset.Value;
			defines.TemplateSet(registers, template, TemplateTag, value);

			outputFormatCommonControl1.SaveValue();
		}

		private void Iwm2ControlTemplateMemoryValidating(object sender, CancelEventArgs e)
		{
			SaveValue();
		}

		private void EAddressValueChanged(object sender, EventArgs e)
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Iwm2ControlTemplateMemory));
			this.eAddress = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.outputFormatCommonControl1 = new MultiConf.Controls.Iwm2ControlTemplatesOutputFormat();
			this.pApdus = new System.Windows.Forms.Panel();
			this.eByteOffset = new System.Windows.Forms.NumericUpDown();
			this.lbByteOffset = new System.Windows.Forms.Label();
			this.eBitOffset = new System.Windows.Forms.NumericUpDown();
			this.lbBitOffset = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.pTitle = new System.Windows.Forms.Panel();
			this.label19 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.eAddress)).BeginInit();
			this.pApdus.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.eByteOffset)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.eBitOffset)).BeginInit();
			this.pTitle.SuspendLayout();
			this.SuspendLayout();
			// 
			// eAddress
			// 
			resources.ApplyResources(this.eAddress, "eAddress");
			this.eAddress.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.eAddress.Name = "eAddress";
			this.eAddress.ValueChanged += new System.EventHandler(this.EAddressValueChanged);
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
			// outputFormatCommonControl1
			// 
			resources.ApplyResources(this.outputFormatCommonControl1, "outputFormatCommonControl1");
			this.outputFormatCommonControl1.BackColor = System.Drawing.Color.White;
			this.outputFormatCommonControl1.Name = "outputFormatCommonControl1";
			// 
			// pApdus
			// 
			resources.ApplyResources(this.pApdus, "pApdus");
			this.pApdus.Controls.Add(this.eByteOffset);
			this.pApdus.Controls.Add(this.lbByteOffset);
			this.pApdus.Controls.Add(this.eBitOffset);
			this.pApdus.Controls.Add(this.lbBitOffset);
			this.pApdus.Controls.Add(this.label2);
			this.pApdus.Controls.Add(this.eAddress);
			this.pApdus.Controls.Add(this.label12);
			this.pApdus.Controls.Add(this.label1);
			this.pApdus.Name = "pApdus";
			// 
			// eByteOffset
			//
			resources.ApplyResources(this.eByteOffset, "eByteOffset");
			this.eByteOffset.Maximum = new decimal(new int[] {
            3,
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
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(10)))), ((int)(((byte)(29)))));
			this.label12.Name = "label12";
			// 
			// pTitle
			// 
			resources.ApplyResources(this.pTitle, "pTitle");
			this.pTitle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(174)))), ((int)(((byte)(141)))), ((int)(((byte)(128)))));
			this.pTitle.Controls.Add(this.label19);
			this.pTitle.Name = "pTitle";
			// 
			// label19
			// 
			resources.ApplyResources(this.label19, "label19");
			this.label19.ForeColor = System.Drawing.Color.White;
			this.label19.Name = "label19";
			// 
			// Iwm2ControlTemplateMemory
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.outputFormatCommonControl1);
			this.Controls.Add(this.pApdus);
			this.Controls.Add(this.pTitle);
			this.Name = "Iwm2ControlTemplateMemory";
			this.Validating += new System.ComponentModel.CancelEventHandler(this.Iwm2ControlTemplateMemoryValidating);
			((System.ComponentModel.ISupportInitialize)(this.eAddress)).EndInit();
			this.pApdus.ResumeLayout(false);
			this.pApdus.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.eByteOffset)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.eBitOffset)).EndInit();
			this.pTitle.ResumeLayout(false);
			this.pTitle.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
