namespace MultiConf.Controls
{
	partial class Iwm2ControlTemplateMifarePlus
	{
		/// <summary> 
		/// Variable nécessaire au concepteur.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Nettoyage des ressources utilisées.
		/// </summary>
		/// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Code généré par le Concepteur de composants

		/// <summary> 
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Iwm2ControlTemplateMifarePlus));
            this.lbReadMode = new System.Windows.Forms.Label();
            this.lAESKey = new System.Windows.Forms.Label();
            this.tbAESKey = new System.Windows.Forms.TextBox();
            this.lb16Bytes = new System.Windows.Forms.Label();
            this.rbKeyA = new System.Windows.Forms.RadioButton();
            this.rbKeyB = new System.Windows.Forms.RadioButton();
            this.pAuthReadMode = new System.Windows.Forms.Panel();
            this.cbReadMode = new System.Windows.Forms.ComboBox();
            this.label19 = new System.Windows.Forms.Label();
            this.pTitle = new System.Windows.Forms.Panel();
            this.controlTemplateMifareLocation1 = new MultiConf.Controls.Iwm2ControlTemplateMifareLocation();
            this.controlTemplatesOutputFormat1 = new MultiConf.Controls.Iwm2ControlTemplatesOutputFormat();
            this.pAuthReadMode.SuspendLayout();
            this.pTitle.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbReadMode
            // 
            resources.ApplyResources(this.lbReadMode, "lbReadMode");
            this.lbReadMode.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(10)))), ((int)(((byte)(29)))));
            this.lbReadMode.Name = "lbReadMode";
            // 
            // lAESKey
            // 
            resources.ApplyResources(this.lAESKey, "lAESKey");
            this.lAESKey.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(10)))), ((int)(((byte)(29)))));
            this.lAESKey.Name = "lAESKey";
            // 
            // tbAESKey
            // 
            resources.ApplyResources(this.tbAESKey, "tbAESKey");
            this.tbAESKey.Name = "tbAESKey";
            this.tbAESKey.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TbAESKeyKeyUp);
            // 
            // lb16Bytes
            // 
            resources.ApplyResources(this.lb16Bytes, "lb16Bytes");
            this.lb16Bytes.Name = "lb16Bytes";
            // 
            // rbKeyA
            // 
            resources.ApplyResources(this.rbKeyA, "rbKeyA");
            this.rbKeyA.Checked = true;
            this.rbKeyA.Name = "rbKeyA";
            this.rbKeyA.TabStop = true;
            this.rbKeyA.UseVisualStyleBackColor = true;
            this.rbKeyA.CheckedChanged += new System.EventHandler(this.RbKeyACheckedChanged);
            // 
            // rbKeyB
            // 
            resources.ApplyResources(this.rbKeyB, "rbKeyB");
            this.rbKeyB.Name = "rbKeyB";
            this.rbKeyB.TabStop = true;
            this.rbKeyB.UseVisualStyleBackColor = true;
            this.rbKeyB.CheckedChanged += new System.EventHandler(this.RbKeyBCheckedChanged);
            // 
            // pAuthReadMode
            // 
            this.pAuthReadMode.Controls.Add(this.cbReadMode);
            this.pAuthReadMode.Controls.Add(this.rbKeyB);
            this.pAuthReadMode.Controls.Add(this.rbKeyA);
            this.pAuthReadMode.Controls.Add(this.lb16Bytes);
            this.pAuthReadMode.Controls.Add(this.tbAESKey);
            this.pAuthReadMode.Controls.Add(this.lAESKey);
            this.pAuthReadMode.Controls.Add(this.lbReadMode);
            resources.ApplyResources(this.pAuthReadMode, "pAuthReadMode");
            this.pAuthReadMode.Name = "pAuthReadMode";
            // 
            // cbReadMode
            // 
            this.cbReadMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbReadMode.FormattingEnabled = true;
            this.cbReadMode.Items.AddRange(new object[] {
            resources.GetString("cbReadMode.Items"),
            resources.GetString("cbReadMode.Items1"),
            resources.GetString("cbReadMode.Items2"),
            resources.GetString("cbReadMode.Items3"),
            resources.GetString("cbReadMode.Items4"),
            resources.GetString("cbReadMode.Items5"),
            resources.GetString("cbReadMode.Items6"),
            resources.GetString("cbReadMode.Items7"),
            resources.GetString("cbReadMode.Items8"),
            resources.GetString("cbReadMode.Items9")});
            resources.ApplyResources(this.cbReadMode, "cbReadMode");
            this.cbReadMode.Name = "cbReadMode";
            this.cbReadMode.SelectedIndexChanged += new System.EventHandler(this.CbReadModeSelectedIndexChanged);
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.ForeColor = System.Drawing.Color.White;
            this.label19.Name = "label19";
            // 
            // pTitle
            // 
            this.pTitle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(174)))), ((int)(((byte)(141)))), ((int)(((byte)(128)))));
            this.pTitle.Controls.Add(this.label19);
            resources.ApplyResources(this.pTitle, "pTitle");
            this.pTitle.Name = "pTitle";
            // 
            // controlTemplateMifareLocation1
            // 
            this.controlTemplateMifareLocation1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.controlTemplateMifareLocation1, "controlTemplateMifareLocation1");
            this.controlTemplateMifareLocation1.Name = "controlTemplateMifareLocation1";
            // 
            // controlTemplatesOutputFormat1
            // 
            this.controlTemplatesOutputFormat1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.controlTemplatesOutputFormat1, "controlTemplatesOutputFormat1");
            this.controlTemplatesOutputFormat1.Name = "controlTemplatesOutputFormat1";
            // 
            // Iwm2ControlTemplateMifarePlus
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.controlTemplatesOutputFormat1);
            this.Controls.Add(this.pAuthReadMode);
            this.Controls.Add(this.pTitle);
            this.Controls.Add(this.controlTemplateMifareLocation1);
            this.Name = "Iwm2ControlTemplateMifarePlus";
            this.Validating += new System.ComponentModel.CancelEventHandler(this.Iwm2ControlTemplateMifarePlusValidating);
            this.pAuthReadMode.ResumeLayout(false);
            this.pAuthReadMode.PerformLayout();
            this.pTitle.ResumeLayout(false);
            this.pTitle.PerformLayout();
            this.ResumeLayout(false);

		}
        #endregion

        private Controls.Iwm2ControlTemplatesOutputFormat controlTemplatesOutputFormat1;
        private System.Windows.Forms.Label lbReadMode;
        private System.Windows.Forms.Label lAESKey;
        private System.Windows.Forms.TextBox tbAESKey;
        private System.Windows.Forms.Label lb16Bytes;
        private System.Windows.Forms.RadioButton rbKeyA;
        private System.Windows.Forms.RadioButton rbKeyB;
        private System.Windows.Forms.Panel pAuthReadMode;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Panel pTitle;
        private MultiConf.Controls.Iwm2ControlTemplateMifareLocation controlTemplateMifareLocation1;
        private System.Windows.Forms.ComboBox cbReadMode;

    }
}
