namespace MultiConf
{
	partial class SimpleForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimpleForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this.rbModeNortaVexRead = new System.Windows.Forms.RadioButton();
			this.rbModeNortaVexErase = new System.Windows.Forms.RadioButton();
			this.rbModeNortaVexWrite = new System.Windows.Forms.RadioButton();
			this.rbModeRdrTelnet = new System.Windows.Forms.RadioButton();
			this.rbModeRdrSerial = new System.Windows.Forms.RadioButton();
			this.rbModeRdrHID = new System.Windows.Forms.RadioButton();
			this.rbModeLegacy = new System.Windows.Forms.RadioButton();
			this.rbModePCSC = new System.Windows.Forms.RadioButton();
			this.cbDevice = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.eDevice = new System.Windows.Forms.TextBox();
			this.eFilename = new System.Windows.Forms.TextBox();
			this.lkFilename = new System.Windows.Forms.LinkLabel();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.panel2 = new System.Windows.Forms.Panel();
			this.pLogo = new System.Windows.Forms.Panel();
			this.imgTop = new System.Windows.Forms.PictureBox();
			this.panel3 = new System.Windows.Forms.Panel();
			this.btnProgram = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.pLogo.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.imgTop)).BeginInit();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
			this.panel1.Controls.Add(this.rbModeNortaVexRead);
			this.panel1.Controls.Add(this.rbModeNortaVexErase);
			this.panel1.Controls.Add(this.rbModeNortaVexWrite);
			this.panel1.Controls.Add(this.rbModeRdrTelnet);
			this.panel1.Controls.Add(this.rbModeRdrSerial);
			this.panel1.Controls.Add(this.rbModeRdrHID);
			this.panel1.Controls.Add(this.rbModeLegacy);
			this.panel1.Controls.Add(this.rbModePCSC);
			this.panel1.Controls.Add(this.cbDevice);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.eDevice);
			this.panel1.Controls.Add(this.eFilename);
			this.panel1.Controls.Add(this.lkFilename);
			this.panel1.ForeColor = System.Drawing.Color.Black;
			this.panel1.Name = "panel1";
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
			resources.ApplyResources(this.cbDevice, "cbDevice");
			this.cbDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDevice.FormattingEnabled = true;
			this.cbDevice.Name = "cbDevice";
			this.cbDevice.SelectedIndexChanged += new System.EventHandler(this.CbDeviceSelectedIndexChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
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
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.BackColor = System.Drawing.Color.FromArgb(216, 10, 29);
			this.panel2.Controls.Add(this.pLogo);
			this.panel2.ForeColor = System.Drawing.Color.White;
			this.panel2.Name = "panel2";
			// 
			// pLogo
			// 
			resources.ApplyResources(this.pLogo, "pLogo");
			this.pLogo.Controls.Add(this.imgTop);
			this.pLogo.Name = "pLogo";
			// 
			// imgTop
			// 
			resources.ApplyResources(this.imgTop, "imgTop");
			this.imgTop.Name = "imgTop";
			this.imgTop.TabStop = false;
			// 
			// panel3
			// 
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
			this.panel3.Controls.Add(this.btnProgram);
			this.panel3.ForeColor = System.Drawing.Color.Black;
			this.panel3.Name = "panel3";
			// 
			// btnProgram
			// 
			resources.ApplyResources(this.btnProgram, "btnProgram");
			this.btnProgram.Name = "btnProgram";
			this.btnProgram.UseVisualStyleBackColor = true;
			this.btnProgram.Click += new System.EventHandler(this.BtnProgramClick);
			// 
			// SimpleForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panel2);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SimpleForm";
			this.Shown += new System.EventHandler(this.SimpleFormShown);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.pLogo.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.imgTop)).EndInit();
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TextBox eFilename;
		private System.Windows.Forms.LinkLabel lkFilename;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.TextBox eDevice;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Button btnProgram;
		private System.Windows.Forms.ComboBox cbDevice;
		private System.Windows.Forms.Label label1;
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
	}
}
