namespace MultiConf.Controls
{
    partial class FieldNumberControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FieldNumberControl));
            this.rbHexaDecimal = new System.Windows.Forms.RadioButton();
            this.eValue = new System.Windows.Forms.TextBox();
            this.rbDecimal = new System.Windows.Forms.RadioButton();
            this.lbLength = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // rbHexaDecimal
            // 
            this.rbHexaDecimal.Checked = true;
            resources.ApplyResources(this.rbHexaDecimal, "rbHexaDecimal");
            this.rbHexaDecimal.Name = "rbHexaDecimal";
            this.rbHexaDecimal.TabStop = true;
            this.rbHexaDecimal.UseVisualStyleBackColor = true;
            this.rbHexaDecimal.CheckedChanged += new System.EventHandler(this.rbHexaDecimal_CheckedChanged);
            // 
            // eValue
            // 
            this.eValue.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            resources.ApplyResources(this.eValue, "eValue");
            this.eValue.Name = "eValue";
            this.eValue.TextChanged += new System.EventHandler(this.eValue_TextChanged);
            this.eValue.Validating += new System.ComponentModel.CancelEventHandler(this.eValue_Validating);
            // 
            // rbDecimal
            // 
            resources.ApplyResources(this.rbDecimal, "rbDecimal");
            this.rbDecimal.Name = "rbDecimal";
            this.rbDecimal.UseVisualStyleBackColor = true;
            this.rbDecimal.CheckedChanged += new System.EventHandler(this.rbDecimal_CheckedChanged);
            // 
            // lbLength
            // 
            resources.ApplyResources(this.lbLength, "lbLength");
            this.lbLength.Name = "lbLength";
            // 
            // FieldNumberControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbLength);
            this.Controls.Add(this.rbDecimal);
            this.Controls.Add(this.eValue);
            this.Controls.Add(this.rbHexaDecimal);
            this.Name = "FieldNumberControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbLength;
        private System.Windows.Forms.RadioButton rbDecimal;
        private System.Windows.Forms.TextBox eValue;
        private System.Windows.Forms.RadioButton rbHexaDecimal;
    }
}
