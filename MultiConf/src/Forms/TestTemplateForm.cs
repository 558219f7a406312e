using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using MultiConf.Classes;
using VeldaNix.LibCs;
using VeldaNix.SmartReader.Config;

namespace MultiConf.Forms
{
	/// <summary>
	/// Tests the project's templates on the card of a PC/SC reader: the reader's template engine
	/// (Iwm2OnPcsc) gets the project's register values, reads the card and shows what the reader
	/// would output; the APDU trace is shown below.
	/// </summary>
	public class TestTemplateForm : Form
	{
		readonly string readerName;
		readonly TextBox eOutput = new TextBox { ReadOnly = true, Dock = DockStyle.Top, Height = 24, Font = new Font(FontFamily.GenericMonospace, 11) };
		readonly TextBox eTrace = new TextBox { ReadOnly = true, Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9) };
		readonly Button btnRead = new Button { Text = T._("Read the card"), Width = 120 };
		readonly Button btnClose = new Button { Text = T._("Close"), Width = 120, DialogResult = DialogResult.Cancel };
		readonly StringBuilder trace = new StringBuilder();
		// Kept referenced while the library may call them
		readonly Iwm2OnPcsc.CBRead cbRead;
		readonly Iwm2OnPcsc.CBTrace cbTrace;

		public TestTemplateForm(string pcscReaderName, Registers registers)
		{
			readerName = pcscReaderName;
			Text = T._("Test the templates on {0}", pcscReaderName);
			ClientSize = new Size(560, 360);
			StartPosition = FormStartPosition.CenterParent;
			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
			buttons.Controls.AddRange(new Control[] { btnClose, btnRead });
			Controls.AddRange(new Control[] { eTrace, eOutput, buttons });
			CancelButton = btnClose;
			btnRead.Click += delegate { ReadCard(); };
			Shown += delegate { ReadCard(); };

			cbRead = OnRead;
			cbTrace = OnTrace;
			Iwm2OnPcsc.init();
			Iwm2OnPcsc.SetCallbacks(cbRead, cbTrace);
			Iwm2OnPcsc.clearConfig();
			foreach (ConfigData.TLV tlv in registers.ToTLVs(0x00, 0xFE))
				if (tlv.Value != null)
					Iwm2OnPcsc.setConfig(tlv.Tag, tlv.Value, (byte)tlv.Length);
		}

		/// <summary>The last line the engine reported, and its status (0: a template matched).</summary>
		public string Output { get; private set; }
		public short Status { get; private set; }

		public void ReadCard()
		{
			trace.Clear();
			eOutput.Text = "";
			Cursor.Current = Cursors.WaitCursor;
			Iwm2OnPcsc.readCardOnReader(readerName);
			Cursor.Current = Cursors.Default;
			eTrace.Text = trace.ToString().Replace("\n", Environment.NewLine);
			eTrace.Select(0, 0);
		}

		void OnRead(short status, string line)
		{
			Logger.Debug("Template engine: {0} {1}", status, line);
			Status = status;
			Output = line;
			eOutput.Text = line;
			eOutput.ForeColor = status == 0 ? Color.DarkGreen : Color.Red;
		}

		void OnTrace(byte c)
		{
			trace.Append((char)c);
		}
	}
}
