/*
 * Shows a register collection in a tool window with two lists: ordinary registers with value,
 * default, a write-state letter and an updated mark, and secure-element entries that hold a value.
 * ShowRegisters rebuilds both lists and a tab-separated text copy from scratch each time, and it
 * keeps the collection for the double-click handler to edit. Ctrl+double-click switches on a
 * static cheat mode. That mode also lists protected registers and lets a double-click open a hex
 * editor for the selected register. Shift+double-click copies the text. Closing only hides the
 * form, so one instance can be shown again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;
using VeldaNix.LibCs.Windows.Forms;

using MultiConf.Classes;

namespace MultiConf.Forms
{
	public partial class ProjectRawContentForm : Form
	{
		public ProjectRawContentForm()
		{
			//Ctor
			InitializeComponent();
			AppConfig.LoadFormAspect(this);
		}
		
		/// <summary>
		/// Set by ShowRegisters; the double-click handler looks registers up in it by the address
		/// shown in the first column, then redraws from it.
		/// </summary>
		private Registers registers = null;

        private static string NL = Environment.NewLine;
        /// <summary>
        /// Rebuilt by each ShowRegisters call, with one tab-separated line per listed ordinary
        /// register; secure-element entries are not included.
        /// </summary>
        private string forClipboard = "";
		
		public void ShowRegisters(Registers registers)
		{		    
		    // The collection shown is the one cheat-mode edits go to.
		    this.registers = registers;

			lvRegisters.BeginUpdate();
			lvRegisters.Items.Clear();

			lvSecureElement.BeginUpdate();
			lvSecureElement.Items.Clear();

            forClipboard = "";

            foreach (KeyValuePair<uint,Register> pair in registers)
			{

			    if (!pair.Value.IsSecureElement)
			    {
				
			        string[] info = new string[5];
				
			        info[0] = pair.Value.AddressString;
			        info[1] = "";
			        info[2] = "";
			        info[3] = "";
			        info[4] = "";
				
			        // E is erase default, D write default, W write value (the only state that
			        // shows the current value), K keep and K! protect. Protected registers are
			        // listed only in cheat mode, and any other state is left out of both the list
			        // and the clipboard text.
			        switch (pair.Value.WriteState)
				    {
				        case Register.RegisterWriteState.EraseDefault:
					        info[2] = BinConvert.ToHex(pair.Value.Default);
					        info[3] = "E";
					        break;
				        case Register.RegisterWriteState.WriteDefault:
					        info[2] = BinConvert.ToHex(pair.Value.Default);
					        info[3] = "D";
					        break;
				        case Register.RegisterWriteState.WriteValue:
					        info[1] = BinConvert.ToHex(pair.Value.Value);
					        info[2] = BinConvert.ToHex(pair.Value.Default);
					        info[3] = "W";
					        break;
				        case Register.RegisterWriteState.Keep:
					        info[2] = BinConvert.ToHex(pair.Value.Default);
					        info[3] = "K";
					        break;
				        case Register.RegisterWriteState.Protect:
					        info[2] = BinConvert.ToHex(pair.Value.Default);
					        info[3] = "K!";
					        if (!cheatMode)
						        continue;
					        break;
				        default:
					        continue;
				    }

				    if (pair.Value.Updated)
				        info[4] = "U";

				    forClipboard += "Register: " + info[0] + "\tCurrent value: " + info[1] + "\tDefault value: " + info[2] + "\tStatus: " + info[3] + "\tUpdated: " + info[4] + NL;
				
				    lvRegisters.Items.Add(new ListViewItem(info));

			    }
                else
			    {
			        // A secure-element entry is listed only when it holds a value, shown as hex
			        // next to its address.
			        if (pair.Value.Value != null)
			        {
			            string[] info = new string[5];
			            info[0] = pair.Value.AddressString;
			            info[1] = BinConvert.ToHex(pair.Value.Value);
			            lvSecureElement.Items.Add(new ListViewItem(info));
			        }
			    }

			}

			lvRegisters.EndUpdate();
		    lvSecureElement.EndUpdate();
		}
		
		void LvRegistersKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				Close();
			}
		}
		
		/// <summary>
		/// Static, so once switched on it holds for every instance of this form for the rest of the
		/// run; nothing here switches it off.
		/// </summary>
		public static bool cheatMode = false;
		
		void LvRegistersDoubleClick(object sender, EventArgs e)
		{														
            // Ctrl+double-click only switches cheat mode on and redraws so protected registers
            // appear; it returns without editing. Once cheat mode is on, Ctrl falls through to the
            // edit path, and so does Shift after copying.
            if (Control.ModifierKeys.HasFlag(Keys.Control) && !cheatMode)
            {
                cheatMode = true;
                ShowRegisters(registers);
                return;
            }
            else if (Control.ModifierKeys.HasFlag(Keys.Shift))
            {
                Clipboard.SetText(forClipboard);
                MessageBox.Show("Data copied to clipboard");
            }


            if (cheatMode)
			{

				if (lvRegisters.Items.Count <= 0)
					return;
				if (lvRegisters.SelectedItems.Count <= 0)
					return;
				
				ListViewItem selectedItem = lvRegisters.SelectedItems[0];
				
				// The address text from the list is parsed back as a single byte and used as the
				// key into the collection.
				byte address = BinConvert.HexToByte(selectedItem.SubItems[0].Text);
				
				int minSize = registers[address].MinSize;
				int maxSize = registers[address].MaxSize;
				
				string value = selectedItem.SubItems[1].Text;

				// The dialog starts from the hex in the value column, which is empty unless the
				// register is in the write-value state; Cancel leaves the register unchanged.
				HexInputBox dlgGetValue = new HexInputBox("Enter value for register " + selectedItem.SubItems[0].Text, "New value", BinConvert.ParseHex(value), "Ok", "Cancel");

				ShadowForm.Shade(this);
			
				if (dlgGetValue.ShowDialog(this) != DialogResult.OK)
				{
					ShadowForm.Unshade();
					return;
				}
				
				ShadowForm.Unshade();

				// The new value goes into the same collection, then both lists are rebuilt to show
				// it.
				registers[address].DoWriteValue(dlgGetValue.ReturnValue, true);

				ShowRegisters(registers);
			}
			
		}
		
		void ProjectRawContentFormFormClosing(object sender, FormClosingEventArgs e)
		{
			AppConfig.SaveFormAspect(this);
			
			// Cancelling the close and hiding keeps the form and its controls alive, so later
			// ShowRegisters calls can reuse it; the window layout is saved first.
			e.Cancel = true;
			this.Hide();
		}
	}
}
