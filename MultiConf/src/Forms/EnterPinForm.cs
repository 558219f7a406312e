/*
 * A modal PIN prompt. OK stays disabled until the text parses as exactly two bytes. GetPin returns
 * the text trimmed and in upper case.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VeldaNix.LibCs;

namespace MultiConf.Forms
{
	/// <summary>
	/// Asks for the reader's PIN code: two bytes written as 4 hex digits, e.g. "1234".
	/// </summary>
	public class EnterPinForm : Form
	{
		private Label lbPrompt;
		private TextBox ePin;
		private Button btnOK;
		private Button btnCancel;

		public EnterPinForm()
		{
			InitializeComponent();
		}

		public string GetPin()
		{
			return ePin.Text.Trim().ToUpper();
		}

		void EPinTextChanged(object sender, EventArgs e)
		{
			// Runs on every keystroke; the box takes at most four characters.
			byte[] pin = BinConvert.ParseHex(ePin.Text);
			btnOK.Enabled = (pin != null) && (pin.Length == 2);
		}

		private void InitializeComponent()
		{
			this.lbPrompt = new Label();
			this.ePin = new TextBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			this.lbPrompt.AutoSize = true;
			this.lbPrompt.Location = new Point(12, 15);
			this.lbPrompt.Name = "lbPrompt";
			this.lbPrompt.Text = T._("Enter the reader's PIN code (4 hex digits)") + ":";
			this.ePin.Location = new Point(15, 40);
			this.ePin.MaxLength = 4;
			this.ePin.Name = "ePin";
			this.ePin.Size = new Size(120, 20);
			this.ePin.CharacterCasing = CharacterCasing.Upper;
			this.ePin.TextChanged += new EventHandler(this.EPinTextChanged);
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Enabled = false;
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
			this.Controls.Add(this.ePin);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EnterPinForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = T._("PIN code");
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
