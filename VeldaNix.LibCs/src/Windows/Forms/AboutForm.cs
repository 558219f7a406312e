using System;
using System.Drawing;
using System.Windows.Forms;

namespace VeldaNix.LibCs.Windows.Forms
{
    public enum FormStyle
    {
        Default,
        BlueVista
    }

    /// <summary>
    /// The program's name, version and copyright, plus a line the caller adds.
    /// </summary>
    public class AboutForm : Form
    {
        readonly Label lbTitle = new Label();
        readonly Label lbMore = new Label();
        readonly Button btnOK = new Button();

        public AboutForm()
        {
            System.Diagnostics.FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(
                (System.Reflection.Assembly.GetEntryAssembly() ?? System.Reflection.Assembly.GetExecutingAssembly()).Location);
            Text = T._("About {0}", AppUtils.ApplicationTitle(false));
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(400, 170);

            lbTitle.Text = AppUtils.ApplicationTitle(false) + "\n" + T._("Version {0}", AppInfo.FullVersion) + "\n" + info.LegalCopyright;
            lbTitle.Font = new Font(FontFamily.GenericSansSerif, 11f, FontStyle.Bold);
            lbTitle.SetBounds(12, 12, 376, 70);
            lbMore.SetBounds(12, 90, 376, 36);
            btnOK.Text = T._("OK");
            btnOK.DialogResult = DialogResult.OK;
            btnOK.SetBounds(313, 135, 75, 25);
            Controls.AddRange(new Control[] { lbTitle, lbMore, btnOK });
            // OK is both the accept and the cancel button, so Enter and Escape both close with
            // DialogResult.OK.
            AcceptButton = CancelButton = btnOK;
        }

        public void SetFormStyle(FormStyle style)
        {
            // Default keeps the standard colours; the button keeps the system colour so it stays
            // readable on the blue background.
            if (style == FormStyle.BlueVista)
            {
                BackColor = Color.FromArgb(0, 84, 166);
                lbTitle.ForeColor = lbMore.ForeColor = Color.White;
                btnOK.BackColor = SystemColors.Control;
            }
        }

        public void SetMoreMessage(string message)
        {
            lbMore.Text = message;
        }
    }
}
