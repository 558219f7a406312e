using System.Drawing;
using System.Windows.Forms;
using VeldaNix.LibCs;

namespace MultiConf.Controls
{
    /// <summary>
    /// Template editor of the "springblue_nfc" group (a phone credential read over NFC). Nothing in
    /// the program names its own parameters, so it edits the output format (parameter 1) only.
    /// </summary>
    public class Iwm2ControlTemplateSpringBlueNfc : Iwm2ControlTemplateAbstract
    {
        private Panel pTitle;
        private Label lbTitle;
        private Iwm2ControlTemplatesOutputFormat outputFormatCommonControl1;

        public Iwm2ControlTemplateSpringBlueNfc()
        {
            InitializeComponent();
        }

        protected override void ControlRenderValue()
        {
            // The output format child is rendered by RenderValue after this.
        }

        protected override void ControlSaveValue()
        {
            // The output format child is saved by SaveValue before this.
        }

        private void InitializeComponent()
        {
            pTitle = new Panel();
            lbTitle = new Label();
            outputFormatCommonControl1 = new Iwm2ControlTemplatesOutputFormat();
            SuspendLayout();
            pTitle.BackColor = Color.FromArgb(174, 141, 128);
            pTitle.Dock = DockStyle.Top;
            pTitle.Height = 28;
            pTitle.Controls.Add(lbTitle);
            lbTitle.ForeColor = Color.White;
            lbTitle.AutoSize = true;
            lbTitle.Location = new Point(6, 5);
            lbTitle.Text = T._("SpringBlue NFC");
            outputFormatCommonControl1.Name = "outputFormatCommonControl1";
            outputFormatCommonControl1.Dock = DockStyle.Top;
            // Docked controls stack from the last added: the title is on top.
            Controls.Add(outputFormatCommonControl1);
            Controls.Add(pTitle);
            Name = "Iwm2ControlTemplateSpringBlueNfc";
            ResumeLayout(false);
        }
    }
}
