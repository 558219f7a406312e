namespace MultiConf.Controls
{
	partial class Iwm2ControlTemplateContainer
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Disposes resources used by the control.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Iwm2ControlTemplateContainer));
            this.lblLKL = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cbTemplateGroup = new System.Windows.Forms.ComboBox();
            this.cbTemplateValue = new System.Windows.Forms.ComboBox();
            this.pTop = new System.Windows.Forms.Panel();
            this.pTitle = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.cbTemplateEnabled = new System.Windows.Forms.CheckBox();
            this.label19 = new System.Windows.Forms.Label();
            this.pTop.SuspendLayout();
            this.pTitle.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblLKL
            // 
            resources.ApplyResources(this.lblLKL, "lblLKL");
            this.lblLKL.Name = "lblLKL";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cbTemplateGroup
            // 
            this.cbTemplateGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTemplateGroup.FormattingEnabled = true;
            this.cbTemplateGroup.Items.AddRange(new object[] {
            resources.GetString("cbTemplateGroup.Items")});
            resources.ApplyResources(this.cbTemplateGroup, "cbTemplateGroup");
            this.cbTemplateGroup.Name = "cbTemplateGroup";
            this.cbTemplateGroup.SelectedIndexChanged += new System.EventHandler(this.cbTemplateGroup_SelectedIndexChanged);
            this.cbTemplateGroup.DropDownClosed += new System.EventHandler(this.CbTemplateGroupDropDownClosed);
            this.cbTemplateGroup.Enter += new System.EventHandler(this.CbTemplateGroupEnter);
            // 
            // cbTemplateValue
            // 
            this.cbTemplateValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTemplateValue.FormattingEnabled = true;
            this.cbTemplateValue.Items.AddRange(new object[] {
            resources.GetString("cbTemplateValue.Items")});
            resources.ApplyResources(this.cbTemplateValue, "cbTemplateValue");
            this.cbTemplateValue.Name = "cbTemplateValue";
            this.cbTemplateValue.SelectedIndexChanged += new System.EventHandler(this.cbTemplateValue_SelectedIndexChanged);
            // 
            // pTop
            // 
            this.pTop.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(217)))), ((int)(((byte)(213)))));
            this.pTop.Controls.Add(this.lblLKL);
            this.pTop.Controls.Add(this.cbTemplateValue);
            this.pTop.Controls.Add(this.label1);
            this.pTop.Controls.Add(this.cbTemplateGroup);
            resources.ApplyResources(this.pTop, "pTop");
            this.pTop.Name = "pTop";
            // 
            // pTitle
            // 
            this.pTitle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(174)))), ((int)(((byte)(141)))), ((int)(((byte)(128)))));
            this.pTitle.Controls.Add(this.panel1);
            this.pTitle.Controls.Add(this.label19);
            resources.ApplyResources(this.pTitle, "pTitle");
            this.pTitle.Name = "pTitle";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.cbTemplateEnabled);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // cbTemplateEnabled
            // 
            resources.ApplyResources(this.cbTemplateEnabled, "cbTemplateEnabled");
            this.cbTemplateEnabled.ForeColor = System.Drawing.Color.White;
            this.cbTemplateEnabled.Name = "cbTemplateEnabled";
            this.cbTemplateEnabled.UseVisualStyleBackColor = true;
            this.cbTemplateEnabled.CheckedChanged += new System.EventHandler(this.CbTemplateEnabledCheckedChanged);
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.ForeColor = System.Drawing.Color.White;
            this.label19.Name = "label19";
            // 
            // Iwm2ControlTemplateContainer
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pTop);
            this.Controls.Add(this.pTitle);
            this.Name = "Iwm2ControlTemplateContainer";
            this.Resize += new System.EventHandler(this.TemplateControl_Resize);
            this.Validating += new System.ComponentModel.CancelEventHandler(this.Iwm2ControlTemplateContainerValidating);
            this.pTop.ResumeLayout(false);
            this.pTop.PerformLayout();
            this.pTitle.ResumeLayout(false);
            this.pTitle.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		private System.Windows.Forms.CheckBox cbTemplateEnabled;
		private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblLKL;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbTemplateGroup;
        private System.Windows.Forms.ComboBox cbTemplateValue;
        private System.Windows.Forms.Panel pTop;
        private System.Windows.Forms.Panel pTitle;
		private System.Windows.Forms.Label label19;
	}
}
