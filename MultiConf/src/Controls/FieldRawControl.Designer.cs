namespace MultiConf.Controls
{
    partial class FieldRawControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FieldRawControl));
            this.eHexBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // eHexBox
            // 
            this.eHexBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            resources.ApplyResources(this.eHexBox, "eHexBox");
            this.eHexBox.Name = "eHexBox";
            this.eHexBox.TextChanged += new System.EventHandler(this.eHexBox_TextChanged);
            this.eHexBox.Validating += new System.ComponentModel.CancelEventHandler(this.eHexBox_Validating);
            // 
            // FieldRawControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.eHexBox);
            this.Name = "FieldRawControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox eHexBox;
    }
}
