namespace MultiConf.Controls
{
	partial class Iwm2ControlTemplateDesfireData
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Iwm2ControlTemplateDesfireData));
			this.eSize = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.eFid = new System.Windows.Forms.NumericUpDown();
			this.eAid = new System.Windows.Forms.NumericUpDown();
			this.pApdus = new System.Windows.Forms.Panel();
			this.eByteAlignment = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.eReadingRecordFile = new System.Windows.Forms.RadioButton();
			this.eReadingStdDataFile = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.eBitOffset = new System.Windows.Forms.NumericUpDown();
			this.label7 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.eByteOffset = new System.Windows.Forms.NumericUpDown();
			this.label8 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.pTitle = new System.Windows.Forms.Panel();
			this.label19 = new System.Windows.Forms.Label();
			this.rbEncrypted = new System.Windows.Forms.RadioButton();
			this.rbMaced = new System.Windows.Forms.RadioButton();
			this.rbPlain = new System.Windows.Forms.RadioButton();
			this.iwm2ControlTemplateDesfireAuth1 = new MultiConf.Controls.Iwm2ControlTemplatesDesfireAuth();
			this.panel3 = new System.Windows.Forms.Panel();
			this.label5 = new System.Windows.Forms.Label();
			this.panel4 = new System.Windows.Forms.Panel();
			this.iwm2ControlTemplatesOutputFormat1 = new MultiConf.Controls.Iwm2ControlTemplatesOutputFormat();
			((System.ComponentModel.ISupportInitialize)(this.eSize)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.eFid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.eAid)).BeginInit();
			this.pApdus.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.eByteAlignment)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.eBitOffset)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.eByteOffset)).BeginInit();
			this.pTitle.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel4.SuspendLayout();
			this.SuspendLayout();
			// 
			// eSize
			// 
			resources.ApplyResources(this.eSize, "eSize");
			this.eSize.Maximum = new decimal(new int[] {
            240,
            0,
            0,
            0});
			this.eSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.eSize.Name = "eSize";
			this.eSize.Value = new decimal(new int[] {
            16,
            0,
            0,
            0});
			this.eSize.ValueChanged += new System.EventHandler(this.eSize_ValueChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// eFid
			// 
			this.eFid.Hexadecimal = true;
			resources.ApplyResources(this.eFid, "eFid");
			this.eFid.Maximum = new decimal(new int[] {
            127,
            0,
            0,
            0});
			this.eFid.Name = "eFid";
			this.eFid.ValueChanged += new System.EventHandler(this.eFid_ValueChanged);
			// 
			// eAid
			// 
			this.eAid.Hexadecimal = true;
			resources.ApplyResources(this.eAid, "eAid");
			this.eAid.Maximum = new decimal(new int[] {
            16777215,
            0,
            0,
            0});
			this.eAid.Name = "eAid";
			this.eAid.ValueChanged += new System.EventHandler(this.eAid_ValueChanged);
			// 
			// pApdus
			// 
			this.pApdus.Controls.Add(this.eByteAlignment);
			this.pApdus.Controls.Add(this.label3);
			this.pApdus.Controls.Add(this.eReadingRecordFile);
			this.pApdus.Controls.Add(this.eReadingStdDataFile);
			this.pApdus.Controls.Add(this.label1);
			this.pApdus.Controls.Add(this.eSize);
			this.pApdus.Controls.Add(this.label14);
			this.pApdus.Controls.Add(this.label4);
			this.pApdus.Controls.Add(this.eBitOffset);
			this.pApdus.Controls.Add(this.label7);
			this.pApdus.Controls.Add(this.label13);
			this.pApdus.Controls.Add(this.eByteOffset);
			this.pApdus.Controls.Add(this.label2);
			this.pApdus.Controls.Add(this.eFid);
			this.pApdus.Controls.Add(this.label8);
			this.pApdus.Controls.Add(this.eAid);
			this.pApdus.Controls.Add(this.label12);
			this.pApdus.Controls.Add(this.label11);
			this.pApdus.Controls.Add(this.label17);
			resources.ApplyResources(this.pApdus, "pApdus");
			this.pApdus.Name = "pApdus";
			// 
			// eByteAlignment
			// 
			resources.ApplyResources(this.eByteAlignment, "eByteAlignment");
			this.eByteAlignment.Maximum = new decimal(new int[] {
            32,
            0,
            0,
            0});
			this.eByteAlignment.Name = "eByteAlignment";
			this.eByteAlignment.ValueChanged += new System.EventHandler(this.eByteAlignment_ValueChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// eReadingRecordFile
			// 
			resources.ApplyResources(this.eReadingRecordFile, "eReadingRecordFile");
			this.eReadingRecordFile.Name = "eReadingRecordFile";
			this.eReadingRecordFile.UseVisualStyleBackColor = true;
			this.eReadingRecordFile.CheckedChanged += new System.EventHandler(this.eReadingRecordFile_CheckedChanged);
			// 
			// eReadingStdDataFile
			// 
			resources.ApplyResources(this.eReadingStdDataFile, "eReadingStdDataFile");
			this.eReadingStdDataFile.Checked = true;
			this.eReadingStdDataFile.Name = "eReadingStdDataFile";
			this.eReadingStdDataFile.TabStop = true;
			this.eReadingStdDataFile.UseVisualStyleBackColor = true;
			this.eReadingStdDataFile.CheckedChanged += new System.EventHandler(this.eReadingStdDataFile_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(10)))), ((int)(((byte)(29)))));
			this.label1.Name = "label1";
			// 
			// label14
			// 
			resources.ApplyResources(this.label14, "label14");
			this.label14.Name = "label14";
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
			this.eBitOffset.ValueChanged += new System.EventHandler(this.eBitOffset_ValueChanged);
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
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
            16777215,
            0,
            0,
            0});
			this.eByteOffset.Name = "eByteOffset";
			this.eByteOffset.ValueChanged += new System.EventHandler(this.eByteOffset_ValueChanged);
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(10)))), ((int)(((byte)(29)))));
			this.label12.Name = "label12";
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// label17
			// 
			resources.ApplyResources(this.label17, "label17");
			this.label17.Name = "label17";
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
			// rbEncrypted
			// 
			resources.ApplyResources(this.rbEncrypted, "rbEncrypted");
			this.rbEncrypted.Name = "rbEncrypted";
			this.rbEncrypted.TabStop = true;
			this.rbEncrypted.UseVisualStyleBackColor = true;
			this.rbEncrypted.CheckedChanged += new System.EventHandler(this.rbEncrypted_CheckedChanged);
			// 
			// rbMaced
			// 
			resources.ApplyResources(this.rbMaced, "rbMaced");
			this.rbMaced.Name = "rbMaced";
			this.rbMaced.TabStop = true;
			this.rbMaced.UseVisualStyleBackColor = true;
			this.rbMaced.CheckedChanged += new System.EventHandler(this.rbMaced_CheckedChanged);
			// 
			// rbPlain
			// 
			resources.ApplyResources(this.rbPlain, "rbPlain");
			this.rbPlain.Name = "rbPlain";
			this.rbPlain.TabStop = true;
			this.rbPlain.UseVisualStyleBackColor = true;
			this.rbPlain.CheckedChanged += new System.EventHandler(this.rbPlain_CheckedChanged);
			// 
			// iwm2ControlTemplateDesfireAuth1
			// 
			this.iwm2ControlTemplateDesfireAuth1.BackColor = System.Drawing.Color.White;
			this.iwm2ControlTemplateDesfireAuth1.CommMode = MultiConf.Controls.Iwm2ControlTemplatesDesfireAuth.CommModeE.Plain;
			resources.ApplyResources(this.iwm2ControlTemplateDesfireAuth1, "iwm2ControlTemplateDesfireAuth1");
			this.iwm2ControlTemplateDesfireAuth1.Name = "iwm2ControlTemplateDesfireAuth1";
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(174)))), ((int)(((byte)(141)))), ((int)(((byte)(128)))));
			this.panel3.Controls.Add(this.label5);
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Name = "panel3";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.ForeColor = System.Drawing.Color.White;
			this.label5.Name = "label5";
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.rbEncrypted);
			this.panel4.Controls.Add(this.rbPlain);
			this.panel4.Controls.Add(this.rbMaced);
			resources.ApplyResources(this.panel4, "panel4");
			this.panel4.Name = "panel4";
			// 
			// iwm2ControlTemplatesOutputFormat1
			// 
			this.iwm2ControlTemplatesOutputFormat1.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.iwm2ControlTemplatesOutputFormat1, "iwm2ControlTemplatesOutputFormat1");
			this.iwm2ControlTemplatesOutputFormat1.Name = "iwm2ControlTemplatesOutputFormat1";
			// 
			// Iwm2ControlTemplateDesfireData
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.iwm2ControlTemplatesOutputFormat1);
			this.Controls.Add(this.panel4);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.iwm2ControlTemplateDesfireAuth1);
			this.Controls.Add(this.pApdus);
			this.Controls.Add(this.pTitle);
			this.Name = "Iwm2ControlTemplateDesfireData";
			this.Validating += new System.ComponentModel.CancelEventHandler(this.Iwm2ControlTemplateDesfireDataValidating);
			((System.ComponentModel.ISupportInitialize)(this.eSize)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.eFid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.eAid)).EndInit();
			this.pApdus.ResumeLayout(false);
			this.pApdus.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.eByteAlignment)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.eBitOffset)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.eByteOffset)).EndInit();
			this.pTitle.ResumeLayout(false);
			this.pTitle.PerformLayout();
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.panel4.ResumeLayout(false);
			this.panel4.PerformLayout();
			this.ResumeLayout(false);

		}

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.NumericUpDown eAid;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown eFid;
		private System.Windows.Forms.NumericUpDown eSize;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Panel pApdus;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.NumericUpDown eBitOffset;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.NumericUpDown eByteOffset;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Panel pTitle;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.RadioButton rbEncrypted;
		private System.Windows.Forms.RadioButton rbMaced;
		private System.Windows.Forms.RadioButton rbPlain;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton eReadingRecordFile;
		private System.Windows.Forms.RadioButton eReadingStdDataFile;
		private System.Windows.Forms.NumericUpDown eByteAlignment;
		private System.Windows.Forms.Label label3;
		private Iwm2ControlTemplatesDesfireAuth iwm2ControlTemplateDesfireAuth1;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Panel panel4;
		private Iwm2ControlTemplatesOutputFormat iwm2ControlTemplatesOutputFormat1;
	}
}
