namespace MultiConf.Forms
{
    partial class WelcomeForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Label lblFullName;
        private System.Windows.Forms.ListBox lstbRecentProjects;
        private System.Windows.Forms.Button btnAction;
        private System.Windows.Forms.RadioButton rdBrowse;
        private System.Windows.Forms.RadioButton rdCreateNew;
        private System.Windows.Forms.RadioButton rdOpenRecent;

        /// <summary>
        /// Clean up any resources being used.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WelcomeForm));
            this.rdOpenRecent = new System.Windows.Forms.RadioButton();
            this.rdCreateNew = new System.Windows.Forms.RadioButton();
            this.rdBrowse = new System.Windows.Forms.RadioButton();
            this.btnAction = new System.Windows.Forms.Button();
            this.lstbRecentProjects = new System.Windows.Forms.ListBox();
            this.lblFullName = new System.Windows.Forms.Label();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // rdOpenRecent
            // 
            resources.ApplyResources(this.rdOpenRecent, "rdOpenRecent");
            this.rdOpenRecent.Name = "rdOpenRecent";
            this.rdOpenRecent.UseVisualStyleBackColor = true;
            // 
            // rdCreateNew
            // 
            resources.ApplyResources(this.rdCreateNew, "rdCreateNew");
            this.rdCreateNew.Checked = true;
            this.rdCreateNew.Name = "rdCreateNew";
            this.rdCreateNew.TabStop = true;
            this.rdCreateNew.UseVisualStyleBackColor = true;
            this.rdCreateNew.CheckedChanged += new System.EventHandler(this.RdCreateNewCheckedChanged);
            this.rdCreateNew.Click += new System.EventHandler(this.RdCreateNewClick);
            // 
            // rdBrowse
            // 
            resources.ApplyResources(this.rdBrowse, "rdBrowse");
            this.rdBrowse.Name = "rdBrowse";
            this.rdBrowse.UseVisualStyleBackColor = true;
            this.rdBrowse.CheckedChanged += new System.EventHandler(this.RdBrowseCheckedChanged);
            // 
            // btnAction
            // 
            this.btnAction.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnAction, "btnAction");
            this.btnAction.Name = "btnAction";
            this.btnAction.UseVisualStyleBackColor = true;
            this.btnAction.Click += new System.EventHandler(this.BtnActionClick);
            // 
            // lstbRecentProjects
            // 
            this.lstbRecentProjects.FormattingEnabled = true;
            resources.ApplyResources(this.lstbRecentProjects, "lstbRecentProjects");
            this.lstbRecentProjects.Name = "lstbRecentProjects";
            this.lstbRecentProjects.DoubleClick += new System.EventHandler(this.LstbRecentProjectsDoubleClick);
            // 
            // lblFullName
            // 
            resources.ApplyResources(this.lblFullName, "lblFullName");
            this.lblFullName.Name = "lblFullName";
            // 
            // btnBrowse
            // 
            resources.ApplyResources(this.btnBrowse, "btnBrowse");
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.BtnBrowseClick);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.DefaultExt = "multiconf";
            this.openFileDialog1.RestoreDirectory = true;
            resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.BtnCancelClick);
            // 
            // WelcomeForm
            // 
            this.AcceptButton = this.btnAction;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.lblFullName);
            this.Controls.Add(this.lstbRecentProjects);
            this.Controls.Add(this.btnAction);
            this.Controls.Add(this.rdBrowse);
            this.Controls.Add(this.rdCreateNew);
            this.Controls.Add(this.rdOpenRecent);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WelcomeForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.WelcomeShown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
