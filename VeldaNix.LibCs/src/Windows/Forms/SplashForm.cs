/*
 * Shows the title and version in a borderless blue box that closes when its label is clicked or
 * 1500 ms after it first appears; DoShowDialog shows it modally and disposes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VeldaNix.LibCs.Windows.Forms
{
    /// <summary>
    /// The program's name and version in a borderless box, for a moment or until clicked.
    /// </summary>
    public class SplashForm : Form
    {
        readonly Timer timer = new Timer();

        public SplashForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            BackColor = Color.FromArgb(0, 84, 166);
            ClientSize = new Size(360, 140);
            Label title = new Label();
            title.Text = AppUtils.ApplicationTitle(false) + "\n" + AppInfo.FullVersion;
            title.ForeColor = Color.White;
            title.Font = new Font(FontFamily.GenericSansSerif, 16f, FontStyle.Bold);
            title.TextAlign = ContentAlignment.MiddleCenter;
            title.Dock = DockStyle.Fill;
            // The label fills the form, so a click anywhere on the box closes it.
            title.Click += (s, e) => Close();
            Controls.Add(title);
            timer.Interval = 1500;
            timer.Tick += (s, e) => Close();
            // Started on Shown rather than in the constructor, so the delay counts from when the
            // box appears.
            Shown += (s, e) => timer.Start();
            FormClosed += (s, e) => timer.Stop();
        }

        public static void DoShowDialog(Form owner)
        {
            using (SplashForm f = new SplashForm())
                f.ShowDialog(owner);
        }
    }
}
