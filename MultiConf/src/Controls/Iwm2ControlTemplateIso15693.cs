/*
 * Windows Forms control that extends Iwm2ControlTemplateMemory with only designer setup, taking
 * its layout from the class's embedded resources.
 */
namespace MultiConf.Controls
{
    public class Iwm2ControlTemplateIso15693 : Iwm2ControlTemplateMemory
    {
        public Iwm2ControlTemplateIso15693()
        {
            // The InitializeComponent() call is required for Windows Forms designer support.
            InitializeComponent();
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            // Nothing here assigns components, so it stays null and this branch is skipped; base
            // disposal still runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Iwm2ControlTemplateIso15693));
            this.SuspendLayout();
            // 
            // Iwm2ControlTemplateIso15693
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Iwm2ControlTemplateIso15693";
            this.ResumeLayout(false);
        }
    }
}
