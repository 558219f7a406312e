/*
 * Shows a section heading whose label text is the given title passed through T._.
 */
using System.Windows.Forms;

using VeldaNix.LibCs;

namespace MultiConf.Controls
{
    public partial class FieldTitleControl : UserControl
    {
        public FieldTitleControl(string titleText)
        {
            InitializeComponent();

            lbTitle.Text = T._(titleText);
        }
    }
}
