namespace MultiConf.Forms
{
	partial class SimpleForm
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel pMain;
		private System.Windows.Forms.TextBox eFilename;
		private System.Windows.Forms.LinkLabel lkFilename;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.TextBox eDevice;
		private System.Windows.Forms.Panel pTop;
		private System.Windows.Forms.Panel pBottom;
		private System.Windows.Forms.Button btnProgram;
		private System.Windows.Forms.ComboBox cbDevice;
		private System.Windows.Forms.Label lbDevice;
		private System.Windows.Forms.Panel pLogo;
		private System.Windows.Forms.PictureBox imgTop;
		private System.Windows.Forms.RadioButton rbModeNortaVexErase;
		private System.Windows.Forms.RadioButton rbModeNortaVexWrite;
		private System.Windows.Forms.RadioButton rbModeRdrTelnet;
		private System.Windows.Forms.RadioButton rbModeRdrSerial;
		private System.Windows.Forms.RadioButton rbModeRdrHID;
		private System.Windows.Forms.RadioButton rbModeLegacy;
		private System.Windows.Forms.RadioButton rbModePCSC;
		private System.Windows.Forms.RadioButton rbModeNortaVexRead;
		private System.Windows.Forms.RadioButton rbModeOsdpSerial;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimpleForm));
			this.pMain = new System.Windows.Forms.Panel();
			this.rbModeNortaVexRead = new System.Windows.Forms.RadioButton();
			this.rbModeNortaVexErase = new System.Windows.Forms.RadioButton();
			this.rbModeNortaVexWrite = new System.Windows.Forms.RadioButton();
			this.rbModeRdrTelnet = new System.Windows.Forms.RadioButton();
			this.rbModeRdrSerial = new System.Windows.Forms.RadioButton();
			this.rbModeRdrHID = new System.Windows.Forms.RadioButton();
			this.rbModeLegacy = new System.Windows.Forms.RadioButton();
			this.rbModePCSC = new System.Windows.Forms.RadioButton();
			this.cbDevice = new System.Windows.Forms.ComboBox();
			this.lbDevice = new System.Windows.Forms.Label();
			this.eDevice = new System.Windows.Forms.TextBox();
			this.eFilename = new System.Windows.Forms.TextBox();
			this.lkFilename = new System.Windows.Forms.LinkLabel();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.pTop = new System.Windows.Forms.Panel();
			this.pLogo = new System.Windows.Forms.Panel();
			this.imgTop = new System.Windows.Forms.PictureBox();
			this.pBottom = new System.Windows.Forms.Panel();
			this.btnProgram = new System.Windows.Forms.Button();
			this.rbModeOsdpSerial = new System.Windows.Forms.RadioButton();
			this.pMain.SuspendLayout();
			this.pTop.SuspendLayout();
			this.pLogo.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.imgTop)).BeginInit();
			this.pBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// pMain
			// 
			this.pMain.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
			this.pMain.Controls.Add(this.rbModeOsdpSerial);
			this.pMain.Controls.Add(this.rbModeNortaVexRead);
			this.pMain.Controls.Add(this.rbModeNortaVexErase);
			this.pMain.Controls.Add(this.rbModeNortaVexWrite);
			this.pMain.Controls.Add(this.rbModeRdrTelnet);
			this.pMain.Controls.Add(this.rbModeRdrSerial);
			this.pMain.Controls.Add(this.rbModeRdrHID);
			this.pMain.Controls.Add(this.rbModeLegacy);
			this.pMain.Controls.Add(this.rbModePCSC);
			this.pMain.Controls.Add(this.cbDevice);
			this.pMain.Controls.Add(this.lbDevice);
			this.pMain.Controls.Add(this.eDevice);
			this.pMain.Controls.Add(this.eFilename);
			this.pMain.Controls.Add(this.lkFilename);
			resources.ApplyResources(this.pMain, "pMain");
			this.pMain.ForeColor = System.Drawing.Color.Black;
			this.pMain.Name = "pMain";
			// 
			// rbModeNortaVexRead
			// 
			resources.ApplyResources(this.rbModeNortaVexRead, "rbModeNortaVexRead");
			this.rbModeNortaVexRead.Name = "rbModeNortaVexRead";
			this.rbModeNortaVexRead.TabStop = true;
			this.rbModeNortaVexRead.UseVisualStyleBackColor = true;
			// 
			// rbModeNortaVexErase
			// 
			resources.ApplyResources(this.rbModeNortaVexErase, "rbModeNortaVexErase");
			this.rbModeNortaVexErase.Name = "rbModeNortaVexErase";
			this.rbModeNortaVexErase.TabStop = true;
			this.rbModeNortaVexErase.UseVisualStyleBackColor = true;
			this.rbModeNortaVexErase.CheckedChanged += new System.EventHandler(this.RbModeCheckedChanged);
			// 
			// rbModeNortaVexWrite
			// 
			resources.ApplyResources(this.rbModeNortaVexWrite, "rbModeNortaVexWrite");
			this.rbModeNortaVexWrite.Name = "rbModeNortaVexWrite";
			this.rbModeNortaVexWrite.TabStop = true;
			this.rbModeNortaVexWrite.UseVisualStyleBackColor = true;
			this.rbModeNortaVexWrite.CheckedChanged += new System.EventHandler(this.RbModeCheckedChanged);
			// 
			// rbModeRdrTelnet
			// 
			resources.ApplyResources(this.rbModeRdrTelnet, "rbModeRdrTelnet");
			this.rbModeRdrTelnet.Name = "rbModeRdrTelnet";
			this.rbModeRdrTelnet.TabStop = true;
			this.rbModeRdrTelnet.UseVisualStyleBackColor = true;
			this.rbModeRdrTelnet.CheckedChanged += new System.EventHandler(this.RbModeCheckedChanged);
			// 
			// rbModeRdrSerial
			// 
			resources.ApplyResources(this.rbModeRdrSerial, "rbModeRdrSerial");
			this.rbModeRdrSerial.Name = "rbModeRdrSerial";
			this.rbModeRdrSerial.TabStop = true;
			this.rbModeRdrSerial.UseVisualStyleBackColor = true;
			this.rbModeRdrSerial.CheckedChanged += new System.EventHandler(this.RbModeCheckedChanged);
			// 
			// rbModeRdrHID
			// 
			resources.ApplyResources(this.rbModeRdrHID, "rbModeRdrHID");
			this.rbModeRdrHID.Name = "rbModeRdrHID";
			this.rbModeRdrHID.TabStop = true;
			this.rbModeRdrHID.UseVisualStyleBackColor = true;
			this.rbModeRdrHID.CheckedChanged += new System.EventHandler(this.RbModeCheckedChanged);
			// 
			// rbModeLegacy
			// 
			resources.ApplyResources(this.rbModeLegacy, "rbModeLegacy");
			this.rbModeLegacy.Name = "rbModeLegacy";
			this.rbModeLegacy.TabStop = true;
			this.rbModeLegacy.UseVisualStyleBackColor = true;
			this.rbModeLegacy.CheckedChanged += new System.EventHandler(this.RbModeCheckedChanged);
			// 
			// rbModePCSC
			// 
			resources.ApplyResources(this.rbModePCSC, "rbModePCSC");
			this.rbModePCSC.Name = "rbModePCSC";
			this.rbModePCSC.TabStop = true;
			this.rbModePCSC.UseVisualStyleBackColor = true;
			this.rbModePCSC.CheckedChanged += new System.EventHandler(this.RbModeCheckedChanged);
			// 
			// cbDevice
			// 
			this.cbDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbDevice, "cbDevice");
			this.cbDevice.FormattingEnabled = true;
			this.cbDevice.Name = "cbDevice";
			this.cbDevice.SelectedIndexChanged += new System.EventHandler(this.CbDeviceSelectedIndexChanged);
			// 
			// lbDevice
			// 
			resources.ApplyResources(this.lbDevice, "lbDevice");
			this.lbDevice.Name = "lbDevice";
			// 
			// eDevice
			// 
			resources.ApplyResources(this.eDevice, "eDevice");
			this.eDevice.Name = "eDevice";
			this.eDevice.TextChanged += new System.EventHandler(this.EDeviceTextChanged);
			// 
			// eFilename
			// 
			resources.ApplyResources(this.eFilename, "eFilename");
			this.eFilename.Name = "eFilename";
			// 
			// lkFilename
			// 
			resources.ApplyResources(this.lkFilename, "lkFilename");
			this.lkFilename.Name = "lkFilename";
			this.lkFilename.TabStop = true;
			this.lkFilename.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LkFilenameLinkClicked);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.AutoUpgradeEnabled = false;
			this.openFileDialog1.DefaultExt = "multiconf";
			resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
			this.openFileDialog1.ShowReadOnly = true;
			// 
			// pTop
			// 
			this.pTop.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(10)))), ((int)(((byte)(29)))));
			this.pTop.Controls.Add(this.pLogo);
			resources.ApplyResources(this.pTop, "pTop");
			this.pTop.ForeColor = System.Drawing.Color.White;
			this.pTop.Name = "pTop";
			// 
			// pLogo
			// 
			this.pLogo.Controls.Add(this.imgTop);
			resources.ApplyResources(this.pLogo, "pLogo");
			this.pLogo.Name = "pLogo";
			// 
			// imgTop
			// 
			resources.ApplyResources(this.imgTop, "imgTop");
			this.imgTop.Name = "imgTop";
			this.imgTop.TabStop = false;
			// 
			// pBottom
			// 
			this.pBottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.pBottom.Controls.Add(this.btnProgram);
			resources.ApplyResources(this.pBottom, "pBottom");
			this.pBottom.ForeColor = System.Drawing.Color.Black;
			this.pBottom.Name = "pBottom";
			// 
			// btnProgram
			// 
			resources.ApplyResources(this.btnProgram, "btnProgram");
			this.btnProgram.Name = "btnProgram";
			this.btnProgram.UseVisualStyleBackColor = true;
			this.btnProgram.Click += new System.EventHandler(this.BtnProgramClick);
			// 
			// rbModeOsdpSerial
			// 
			resources.ApplyResources(this.rbModeOsdpSerial, "rbModeOsdpSerial");
			this.rbModeOsdpSerial.Name = "rbModeOsdpSerial";
			this.rbModeOsdpSerial.TabStop = true;
			this.rbModeOsdpSerial.UseVisualStyleBackColor = true;
			this.rbModeOsdpSerial.CheckedChanged += new System.EventHandler(this.RbModeCheckedChanged);
			// 
			// SimpleForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pBottom);
			this.Controls.Add(this.pMain);
			this.Controls.Add(this.pTop);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SimpleForm";
			this.Shown += new System.EventHandler(this.SimpleFormShown);
			this.pMain.ResumeLayout(false);
			this.pMain.PerformLayout();
			this.pTop.ResumeLayout(false);
			this.pLogo.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.imgTop)).EndInit();
			this.pBottom.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
