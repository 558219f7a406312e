namespace MultiConf
{
    partial class FieldNumberControl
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
            this.rbHexaDecimal = new System.Windows.Forms.RadioButton();
            this.eValue = new System.Windows.Forms.TextBox();
            this.rbDecimal = new System.Windows.Forms.RadioButton();
            this.lbLength = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // rbHexaDecimal
            // 
            this.rbHexaDecimal.Checked = true;
            this.rbHexaDecimal.Location = new System.Drawing.Point(118, 0);
            this.rbHexaDecimal.Name = "rbHexaDecimal";
            this.rbHexaDecimal.Size = new System.Drawing.Size(104, 20);
            this.rbHexaDecimal.TabIndex = 1;
            this.rbHexaDecimal.TabStop = true;
            this.rbHexaDecimal.Text = "Hexadecimal";
            this.rbHexaDecimal.UseVisualStyleBackColor = true;
            // 
            // eValue
            // 
            this.eValue.Location = new System.Drawing.Point(3, 3);
            this.eValue.Name = "eValue";
            this.eValue.Size = new System.Drawing.Size(100, 20);
            this.eValue.TabIndex = 0;
            this.eValue.Leave += new System.EventHandler(this.EValueLeave);
            this.eValue.KeyUp += new System.Windows.Forms.KeyEventHandler(this.eValue_KeyPress);
            // 
            // rbDecimal
            // 
            this.rbDecimal.Location = new System.Drawing.Point(118, 16);
            this.rbDecimal.Name = "rbDecimal";
            this.rbDecimal.Size = new System.Drawing.Size(104, 20);
            this.rbDecimal.TabIndex = 2;
            this.rbDecimal.Text = "Decimal";
            this.rbDecimal.UseVisualStyleBackColor = true;
            // 
            // lbLength
            // 
            this.lbLength.Location = new System.Drawing.Point(255, 6);
            this.lbLength.Name = "lbLength";
            this.lbLength.Size = new System.Drawing.Size(100, 23);
            this.lbLength.TabIndex = 0;
            this.lbLength.Text = "...";
            // 
            // FieldNumberControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbLength);
            this.Controls.Add(this.rbDecimal);
            this.Controls.Add(this.eValue);
            this.Controls.Add(this.rbHexaDecimal);
            this.Name = "FieldNumberControl";
            this.Size = new System.Drawing.Size(471, 38);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        #endregion

        private System.Windows.Forms.Label lbLength;
        private System.Windows.Forms.RadioButton rbDecimal;
        private System.Windows.Forms.TextBox eValue;
        private System.Windows.Forms.RadioButton rbHexaDecimal;
    }
}
