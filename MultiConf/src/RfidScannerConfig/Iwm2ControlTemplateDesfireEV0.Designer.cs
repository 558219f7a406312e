namespace RfidScannerConfig
{
    partial class Iwm2ControlTemplateDesfireEV0
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Iwm2ControlTemplateDesfireEV0));
            this.eSize = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.eFid = new System.Windows.Forms.NumericUpDown();
            this.eAid = new System.Windows.Forms.NumericUpDown();
            this.outputFormatCommonControl1 = new RfidScannerConfig.Iwm2ControlTemplatesOutputFormat();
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
            this.panel1 = new System.Windows.Forms.Panel();
            this.label20 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lbKeyHint = new System.Windows.Forms.Label();
            this.grpDiversificationMode = new System.Windows.Forms.GroupBox();
            this.eSystemId = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.rbAn10922Diversification = new System.Windows.Forms.RadioButton();
            this.rbNoDiversification = new System.Windows.Forms.RadioButton();
            this.grpCommunicationMode = new System.Windows.Forms.GroupBox();
            this.rbEncrypted = new System.Windows.Forms.RadioButton();
            this.rbMaced = new System.Windows.Forms.RadioButton();
            this.rbPlain = new System.Windows.Forms.RadioButton();
            this.cbAuthMode = new System.Windows.Forms.ComboBox();
            this.eKeyValue = new System.Windows.Forms.TextBox();
            this.lbKeyValue = new System.Windows.Forms.Label();
            this.eKeyNumber = new System.Windows.Forms.NumericUpDown();
            this.lbKeyNumber = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.eSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.eFid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.eAid)).BeginInit();
            this.pApdus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.eByteAlignment)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.eBitOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.eByteOffset)).BeginInit();
            this.pTitle.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.grpDiversificationMode.SuspendLayout();
            this.grpCommunicationMode.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.eKeyNumber)).BeginInit();
            this.SuspendLayout();
            // 
            // eSize
            // 
            resources.ApplyResources(this.eSize, "eSize");
            this.eSize.Maximum = new decimal(new int[] { 240, 0, 0, 0 });
            this.eSize.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.eSize.Name = "eSize";
            this.eSize.Value = new decimal(new int[] { 16, 0, 0, 0 });
            this.eSize.ValueChanged += new System.EventHandler(this.saveData);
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
            resources.ApplyResources(this.eFid, "eFid");
            this.eFid.Hexadecimal = true;
            this.eFid.Maximum = new decimal(new int[] { 127, 0, 0, 0 });
            this.eFid.Name = "eFid";
            this.eFid.ValueChanged += new System.EventHandler(this.saveData);
            // 
            // eAid
            // 
            resources.ApplyResources(this.eAid, "eAid");
            this.eAid.Hexadecimal = true;
            this.eAid.Maximum = new decimal(new int[] { 16777215, 0, 0, 0 });
            this.eAid.Name = "eAid";
            this.eAid.ValueChanged += new System.EventHandler(this.saveData);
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
            this.pApdus.Name = "pApdus";
            // 
            // eByteAlignment
            // 
            resources.ApplyResources(this.eByteAlignment, "eByteAlignment");
            this.eByteAlignment.Maximum = new decimal(new int[] { 32, 0, 0, 0 });
            this.eByteAlignment.Name = "eByteAlignment";
            this.eByteAlignment.ValueChanged += new System.EventHandler(this.saveData);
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
            this.eReadingRecordFile.Click += new System.EventHandler(this.EReadingRecordFileClick);
            // 
            // eReadingStdDataFile
            // 
            resources.ApplyResources(this.eReadingStdDataFile, "eReadingStdDataFile");
            this.eReadingStdDataFile.Checked = true;
            this.eReadingStdDataFile.Name = "eReadingStdDataFile";
            this.eReadingStdDataFile.TabStop = true;
            this.eReadingStdDataFile.UseVisualStyleBackColor = true;
            this.eReadingStdDataFile.Click += new System.EventHandler(this.EReadingStdDataFileClick);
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
            this.eBitOffset.Maximum = new decimal(new int[] { 7, 0, 0, 0 });
            this.eBitOffset.Name = "eBitOffset";
            this.eBitOffset.ValueChanged += new System.EventHandler(this.saveData);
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
            this.eByteOffset.Maximum = new decimal(new int[] { 16777215, 0, 0, 0 });
            this.eByteOffset.Name = "eByteOffset";
            this.eByteOffset.ValueChanged += new System.EventHandler(this.saveData);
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
            this.panel2.Controls.Add(this.lbKeyHint);
            this.panel2.Controls.Add(this.grpDiversificationMode);
            this.panel2.Controls.Add(this.grpCommunicationMode);
            this.panel2.Controls.Add(this.cbAuthMode);
            this.panel2.Controls.Add(this.eKeyValue);
            this.panel2.Controls.Add(this.lbKeyValue);
            this.panel2.Controls.Add(this.eKeyNumber);
            this.panel2.Controls.Add(this.lbKeyNumber);
            this.panel2.Name = "panel2";
            // 
            // lbKeyHint
            // 
            resources.ApplyResources(this.lbKeyHint, "lbKeyHint");
            this.lbKeyHint.Name = "lbKeyHint";
            // 
            // grpDiversificationMode
            // 
            resources.ApplyResources(this.grpDiversificationMode, "grpDiversificationMode");
            this.grpDiversificationMode.Controls.Add(this.eSystemId);
            this.grpDiversificationMode.Controls.Add(this.label9);
            this.grpDiversificationMode.Controls.Add(this.rbAn10922Diversification);
            this.grpDiversificationMode.Controls.Add(this.rbNoDiversification);
            this.grpDiversificationMode.Name = "grpDiversificationMode";
            this.grpDiversificationMode.TabStop = false;
            // 
            // eSystemId
            // 
            resources.ApplyResources(this.eSystemId, "eSystemId");
            this.eSystemId.Name = "eSystemId";
            this.eSystemId.KeyUp += new System.Windows.Forms.KeyEventHandler(this.saveData);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // rbAn10922Diversification
            // 
            resources.ApplyResources(this.rbAn10922Diversification, "rbAn10922Diversification");
            this.rbAn10922Diversification.Name = "rbAn10922Diversification";
            this.rbAn10922Diversification.TabStop = true;
            this.rbAn10922Diversification.UseVisualStyleBackColor = true;
            this.rbAn10922Diversification.CheckedChanged += new System.EventHandler(this.RbDiversificationCheckedChanged);
            // 
            // rbNoDiversification
            // 
            resources.ApplyResources(this.rbNoDiversification, "rbNoDiversification");
            this.rbNoDiversification.Name = "rbNoDiversification";
            this.rbNoDiversification.TabStop = true;
            this.rbNoDiversification.UseVisualStyleBackColor = true;
            this.rbNoDiversification.CheckedChanged += new System.EventHandler(this.RbDiversificationCheckedChanged);
            // 
            // grpCommunicationMode
            // 
            resources.ApplyResources(this.grpCommunicationMode, "grpCommunicationMode");
            this.grpCommunicationMode.Controls.Add(this.rbEncrypted);
            this.grpCommunicationMode.Controls.Add(this.rbMaced);
            this.grpCommunicationMode.Controls.Add(this.rbPlain);
            this.grpCommunicationMode.Name = "grpCommunicationMode";
            this.grpCommunicationMode.TabStop = false;
            // 
            // rbEncrypted
            // 
            resources.ApplyResources(this.rbEncrypted, "rbEncrypted");
            this.rbEncrypted.Name = "rbEncrypted";
            this.rbEncrypted.TabStop = true;
            this.rbEncrypted.UseVisualStyleBackColor = true;
            this.rbEncrypted.Click += new System.EventHandler(this.saveData);
            // 
            // rbMaced
            // 
            resources.ApplyResources(this.rbMaced, "rbMaced");
            this.rbMaced.Name = "rbMaced";
            this.rbMaced.TabStop = true;
            this.rbMaced.UseVisualStyleBackColor = true;
            this.rbMaced.Click += new System.EventHandler(this.saveData);
            // 
            // rbPlain
            // 
            resources.ApplyResources(this.rbPlain, "rbPlain");
            this.rbPlain.Name = "rbPlain";
            this.rbPlain.TabStop = true;
            this.rbPlain.UseVisualStyleBackColor = true;
            this.rbPlain.Click += new System.EventHandler(this.saveData);
            // 
            // cbAuthMode
            // 
            resources.ApplyResources(this.cbAuthMode, "cbAuthMode");
            this.cbAuthMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAuthMode.FormattingEnabled = true;
            this.cbAuthMode.Items.AddRange(new object[] {
            resources.GetString("cbAuthMode.Items"),
            resources.GetString("cbAuthMode.Items1"),
            resources.GetString("cbAuthMode.Items2"),
            resources.GetString("cbAuthMode.Items3"),
            resources.GetString("cbAuthMode.Items4"),
            resources.GetString("cbAuthMode.Items5")});
            this.cbAuthMode.Name = "cbAuthMode";
            this.cbAuthMode.SelectedIndexChanged += new System.EventHandler(this.CbAuthModeSelectedIndexChanged);
            // 
            // eKeyValue
            // 
            resources.ApplyResources(this.eKeyValue, "eKeyValue");
            this.eKeyValue.BackColor = System.Drawing.SystemColors.Window;
            this.eKeyValue.Name = "eKeyValue";
            this.eKeyValue.KeyUp += new System.Windows.Forms.KeyEventHandler(this.saveData);
            // 
            // lbKeyValue
            // 
            resources.ApplyResources(this.lbKeyValue, "lbKeyValue");
            this.lbKeyValue.Name = "lbKeyValue";
            // 
            // eKeyNumber
            // 
            resources.ApplyResources(this.eKeyNumber, "eKeyNumber");
            this.eKeyNumber.Hexadecimal = true;
            this.eKeyNumber.Maximum = new decimal(new int[] { 14, 0, 0, 0 });
            this.eKeyNumber.Name = "eKeyNumber";
            this.eKeyNumber.ValueChanged += new System.EventHandler(this.saveData);
            // 
            // lbKeyNumber
            // 
            resources.ApplyResources(this.lbKeyNumber, "lbKeyNumber");
            this.lbKeyNumber.Name = "lbKeyNumber";
            // 
            // Iwm2ControlTemplateDesfireEV0
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.outputFormatCommonControl1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pApdus);
            this.Controls.Add(this.pTitle);
            this.Name = "Iwm2ControlTemplateDesfireEV0";
            this.Validating += new System.ComponentModel.CancelEventHandler(this.Iwm2ControlTemplateDesfireEV0Validating);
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
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.grpDiversificationMode.ResumeLayout(false);
            this.grpDiversificationMode.PerformLayout();
            this.grpCommunicationMode.ResumeLayout(false);
            this.grpCommunicationMode.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.eKeyNumber)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.NumericUpDown eAid;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown eFid;
        private System.Windows.Forms.NumericUpDown eSize;
        private System.Windows.Forms.Label label4;
        private Iwm2ControlTemplatesOutputFormat outputFormatCommonControl1;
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
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.RadioButton rbEncrypted;
        private System.Windows.Forms.RadioButton rbMaced;
        private System.Windows.Forms.RadioButton rbPlain;
        private System.Windows.Forms.TextBox eKeyValue;
        private System.Windows.Forms.Label lbKeyValue;
        private System.Windows.Forms.NumericUpDown eKeyNumber;
        private System.Windows.Forms.Label lbKeyNumber;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton eReadingRecordFile;
        private System.Windows.Forms.RadioButton eReadingStdDataFile;
        private System.Windows.Forms.NumericUpDown eByteAlignment;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cbAuthMode;
        private System.Windows.Forms.GroupBox grpCommunicationMode;
        private System.Windows.Forms.GroupBox grpDiversificationMode;
        private System.Windows.Forms.TextBox eSystemId;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.RadioButton rbAn10922Diversification;
        private System.Windows.Forms.RadioButton rbNoDiversification;
        private System.Windows.Forms.Label lbKeyHint;
    }
}
