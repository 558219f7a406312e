using System;
namespace MultiConf.Controls
{
	partial class GroupActionControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		#region Windows Form Designer generated code
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupActionControl));
            this.panel1 = new System.Windows.Forms.Panel();
            this.rbKeep = new System.Windows.Forms.RadioButton();
            this.rbDefine = new System.Windows.Forms.RadioButton();
            this.rbDefaults = new System.Windows.Forms.RadioButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.rbKeep);
            this.panel1.Name = "panel1";
            // 
            // rbKeep
            // 
            resources.ApplyResources(this.rbKeep, "rbKeep");
            this.rbKeep.Name = "rbKeep";
            this.rbKeep.TabStop = true;
            this.rbKeep.UseVisualStyleBackColor = true;
            this.rbKeep.CheckedChanged += new System.EventHandler(this.RbKeepCheckedChanged);
            // 
            // rbDefine
            // 
            resources.ApplyResources(this.rbDefine, "rbDefine");
            this.rbDefine.Name = "rbDefine";
            this.rbDefine.UseVisualStyleBackColor = true;
            this.rbDefine.CheckedChanged += new System.EventHandler(this.RbDefineCheckedChanged);
            // 
            // rbDefaults
            // 
            resources.ApplyResources(this.rbDefaults, "rbDefaults");
            this.rbDefaults.Checked = true;
            this.rbDefaults.Name = "rbDefaults";
            this.rbDefaults.TabStop = true;
            this.rbDefaults.UseVisualStyleBackColor = true;
            this.rbDefaults.CheckedChanged += new System.EventHandler(this.RbDefaultsCheckedChanged);
            // 
            // GroupActionControl
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(217)))), ((int)(((byte)(213)))));
            this.Controls.Add(this.rbDefaults);
            this.Controls.Add(this.rbDefine);
            this.Controls.Add(this.panel1);
            this.Name = "GroupActionControl";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		
		#endregion

        private System.Windows.Forms.RadioButton rbDefaults;
        private System.Windows.Forms.RadioButton rbKeep;
        private System.Windows.Forms.RadioButton rbDefine;
        private System.Windows.Forms.Panel panel1;
	}
}
