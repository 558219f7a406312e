/*
 * Shows RTF help text in a read-only rich text box and sizes the control's height to fit the
 * number of lines in that text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MultiConf.Controls
{
    public partial class FieldHelpControl : UserControl
    {
        public FieldHelpControl(string helpText)
        {
            InitializeComponent();

            richTextBox1.Rtf = helpText;

            // Height allows one more line than the text holds: a 13-pixel line with 4 lines gives
            // (13 + 3) * 5 + 3 = 83.
            int lineNb = richTextBox1.Lines.Length;
            using (Graphics g = this.CreateGraphics())
            {
                // Add 3 pixels for each line's spacing
                this.Height = (int)(g.MeasureString("|", richTextBox1.Font, richTextBox1.Width).Height + 3f) * (lineNb+1) + 3; 
            }
        }
    }
}
