/*
 * A modal password prompt: the typed text is masked on screen and GetPassword returns it without
 * trimming or any other change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VeldaNix.LibCs;

namespace MultiConf.Forms
{
	/// <summary>
	/// Asks for the reader's password; the text is sent to the reader as typed.
	/// </summary>
	public class EnterPasswordForm : Form
	{
		private Label lbPrompt;
		private TextBox ePassword;
		private Button btnOK;
		private Button btnCancel;

		public EnterPasswordForm()
		{
			InitializeComponent();
		}

		public string GetPassword()
		{
			return ePassword.Text;
		}

		private void InitializeComponent()
		{
			this.lbPrompt = new Label();
			this.ePassword = new TextBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			this.lbPrompt.AutoSize = true;
			this.lbPrompt.Location = new Point(12, 15);
			this.lbPrompt.Name = "lbPrompt";
			this.lbPrompt.Text = T._("Enter the reader's password") + ":";
			this.ePassword.Location = new Point(15, 40);
			this.ePassword.Name = "ePassword";
			this.ePassword.Size = new Size(277, 20);
			this.ePassword.UseSystemPasswordChar = true;
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(136, 78);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 25);
			this.btnOK.Text = T._("OK");
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(217, 78);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 25);
			this.btnCancel.Text = T._("Cancel");
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(304, 115);
			this.Controls.Add(this.lbPrompt);
			this.Controls.Add(this.ePassword);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EnterPasswordForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = T._("Password");
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
