/*
 * Shows changelog.md from the program folder in a read-only window, converted from Markdown to
 * RTF. When the file is absent, the window shows a message naming the path it looked for.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using MultiConf.Classes;
using VeldaNix.LibCs;

namespace MultiConf.Forms
{
	/// <summary>
	/// Shows the program's change log, the Markdown file changelog.md beside the program.
	/// </summary>
	public class Changelog : Form
	{
		public Changelog()
		{
			Text = T._("Changelog");
			ClientSize = new Size(600, 420);
			StartPosition = FormStartPosition.CenterScreen;

			RichTextBox text = new RichTextBox();
			text.Dock = DockStyle.Fill;
			text.ReadOnly = true;
			text.BackColor = SystemColors.Window;
			Controls.Add(text);

			string fileName = Path.Combine(AppUtils.BaseDirectory, "changelog.md");
			if (File.Exists(fileName))
				text.Rtf = Markdown2Rtf.convert(File.ReadAllText(fileName));
			else
				text.Text = T._("The change log {0} is missing.", fileName);
		}
	}
}
