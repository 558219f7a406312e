namespace MultiConf.Controls
{
    partial class FieldCheckBoxControl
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
            this.On = new System.Windows.Forms.RadioButton();
            this.Off = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // On
            // 
            this.On.AutoSize = true;
            this.On.Location = new System.Drawing.Point(4, 4);
            this.On.Name = "On";
            this.On.Size = new System.Drawing.Size(39, 17);
            this.On.TabIndex = 0;
            this.On.TabStop = true;
            this.On.Text = "On";
            this.On.UseVisualStyleBackColor = true;
            this.On.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // Off
            // 
            this.Off.AutoSize = true;
            this.Off.Location = new System.Drawing.Point(52, 4);
            this.Off.Name = "Off";
            this.Off.Size = new System.Drawing.Size(39, 17);
            this.Off.TabIndex = 1;
            this.Off.TabStop = true;
            this.Off.Text = "Off";
            this.Off.UseVisualStyleBackColor = true;
            this.Off.CheckedChanged += new System.EventHandler(this.OffCheckedChanged);
            // 
            // FieldCheckBoxControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Off);
            this.Controls.Add(this.On);
            this.Name = "FieldCheckBoxControl";
            this.Size = new System.Drawing.Size(97, 29);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        #endregion

        private System.Windows.Forms.RadioButton Off;
        private System.Windows.Forms.RadioButton On;
    }
}
