/*
 * A compact form that loads a project file, picks a write mode and a target device, and opens the
 * write dialog. When the form is shown it runs in order: SelectFile loads the file given at
 * construction and enables the modes the project supports, SelectMode checks a mode button,
 * RbModeCheckedChanged fills the device list, and UpdateStatus enables the program button. The
 * fields actionMode and deviceName are shared by these steps and by user events, and UpdateStatus
 * re-derives deviceName from the controls each time it runs. In Autorun mode the program button is
 * pressed automatically when it is enabled, and the form closes after a successful write.
 */
using MultiConf.Classes;
using MultiConf.Forms;
using VeldaNix.LibCs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace MultiConf
{
	public partial class SimpleForm : Form
	{
		/// <summary>
		/// Only Autorun changes behaviour: it presses the program button when the form is shown and
		/// closes the form on success. None and Interactive act alike here.
		/// </summary>
		public enum SimpleRunMode
		{
			None,
			Interactive,
			Autorun
		}

        SimpleRunMode runMode;
        string projectFilename;
		/// <summary>
		/// Starts as the requested mode and is overwritten by SelectedMode whenever a mode button
		/// changes.
		/// </summary>
		ProjectFile.Mode actionMode;
		/// <summary>
		/// The caller's value preselects matching list entries; UpdateStatus later overwrites it
		/// from the controls.
		/// </summary>
		string deviceName;
        string userPinOrPassword;
		/// <summary>
		/// Filled by RefreshRdrSerial. Its indices line up with the cbDevice items, and
		/// UpdateStatus relies on this to map the selected index to a port name.
		/// </summary>
		List<VeldaNix.LibCs.Windows.Serial.CommPortInfo> commList;

		MainConfiguration mainConfiguration;
		ProjectFile projectFile;
		
		public SimpleForm(SimpleRunMode runMode, string projectFilename, ProjectFile.Mode actionMode, string deviceName, string userPinOrPassword)
		{
			InitializeComponent();

            this.runMode = runMode;
            this.projectFilename = projectFilename;
			this.actionMode = actionMode;
			this.deviceName = deviceName;
            this.userPinOrPassword = userPinOrPassword;

            // The title comes from the version resource of the file named by the application
            // domain's friendly name.
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(AppDomain.CurrentDomain.FriendlyName);
            this.Text = info.CompanyName + " " + info.FileDescription + " " + info.FileVersion + " (Simple mode)";
		}
		
		private void SimpleFormShown(object sender, EventArgs e)
		{
			// The configuration must exist before SelectFile, which hands it to the ProjectFile
			// constructor. The handler is then called directly, so the device list matches the
			// chosen mode whatever events the Checked changes raised.
			mainConfiguration = new MainConfiguration();
			SelectFile();
			SelectMode();
			RbModeCheckedChanged(sender, e);
			UpdateStatus();

            if (runMode == SimpleRunMode.Autorun && btnProgram.Enabled)
            {
                BtnProgramClick(sender, e);
            }
		}
		
		void UpdateStatus()
		{
			// The button needs three things: a loaded project unless the mode is erase or read, a
			// mode other than None, and a non-empty device name. For example, Telnet with an empty
			// address box leaves deviceName "" and disables the button.
			bool enable = true;
			
			if (projectFile == null && actionMode != ProjectFile.Mode.NortaVexErase && actionMode != ProjectFile.Mode.NortaVexRead)
				enable = false;
			
			if (actionMode == ProjectFile.Mode.None)
				enable = false;
			
			// Telnet takes a free-typed address from eDevice; other modes keep deviceName unless a
			// combo entry is selected, serial as the port name behind the shown name.
			if (actionMode == ProjectFile.Mode.RdrTelnet)
				deviceName = eDevice.Text;
			else if (cbDevice.SelectedIndex >= 0 && actionMode == ProjectFile.Mode.RdrSerial)
				deviceName = commList[cbDevice.SelectedIndex].PortName;
			else if (cbDevice.SelectedIndex >= 0)
				deviceName = cbDevice.Text;
			// With nothing selected in the combo, deviceName keeps its earlier value, so the
			// button can be enabled for a name that is not in the list.
			if (string.IsNullOrEmpty(deviceName))
				enable = false;
			
			btnProgram.Enabled = enable;
			// The focus stays in the address box while it is typed into.
			if (btnProgram.Enabled && !eDevice.Focused)
				btnProgram.Focus();
		}
		
		/// <summary>
		/// With no filename, only the erase or read modes can proceed. If one of them was
		/// requested, the UI is locked to that button, and the method returns false without loading
		/// anything.
		/// </summary>
		bool SelectFile()
		{
			if (projectFilename == null)
			{
				if (actionMode == ProjectFile.Mode.NortaVexErase)
				{
                    lkFilename.Enabled = false;
					rbModePCSC.Enabled = false;
					rbModeRdrHID.Enabled = false;
					rbModeRdrSerial.Enabled = false;
					rbModeRdrTelnet.Enabled = false;
					rbModeNortaVexWrite.Enabled = false;
					rbModeNortaVexErase.Enabled = true;
					rbModeNortaVexRead.Enabled = false;
				}
				else if (actionMode == ProjectFile.Mode.NortaVexRead)
				{
                    lkFilename.Enabled = false;
					rbModePCSC.Enabled = false;
					rbModeRdrHID.Enabled = false;
					rbModeRdrSerial.Enabled = false;
					rbModeRdrTelnet.Enabled = false;
					rbModeNortaVexWrite.Enabled = false;
					rbModeNortaVexErase.Enabled = false;
					rbModeNortaVexRead.Enabled = true;
				}

				return false;
			}
			
			eFilename.Text = projectFilename;
			
			// Each call replaces the previous project. The load and the building of the
			// configuration tree must both succeed before any mode button is enabled.
			projectFile = new ProjectFile(mainConfiguration, null);
			
			string error;

			if (!projectFile.LoadFromFile(projectFilename, out error))
			{
				MessageBox.Show(this, error, Translations.FailedToLoadProjectFile, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else if (!projectFile.CreateConfigurationTree(null, out error))
			{
				MessageBox.Show(this, error, Translations.FailedToLoadProjectFile, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				// On success each mode button follows SupportedModes; erase and read stay off
				// whenever a project is loaded.
				rbModePCSC.Enabled = projectFile.SupportedModes.Contains(ProjectFile.Mode.PCSC);
				rbModeRdrHID.Enabled = projectFile.SupportedModes.Contains(ProjectFile.Mode.RdrHID);
				rbModeRdrSerial.Enabled = projectFile.SupportedModes.Contains(ProjectFile.Mode.RdrSerial);
				rbModeRdrTelnet.Enabled = projectFile.SupportedModes.Contains(ProjectFile.Mode.RdrTelnet);
				rbModeNortaVexWrite.Enabled = projectFile.SupportedModes.Contains(ProjectFile.Mode.NortaVexV1)
                                                    ||
                                                projectFile.SupportedModes.Contains(ProjectFile.Mode.NortaVexV2);
                rbModeNortaVexErase.Enabled = false;
				rbModeNortaVexRead.Enabled = false;
				
				UpdateStatus();
			
				return true;
			}
			
			// Reached only after a load error. Clearing the project makes UpdateStatus disable the
			// button for every mode except erase and read.
			projectFile = null;
			UpdateStatus();
			
			return false;
		}
		
		/// <summary>
		/// A requested mode checks only its own button, and only if that button is enabled. For
		/// example, if RdrHID is requested but the project lacks it, no button is checked,
		/// SelectedMode then yields None and the program button stays disabled.
		/// </summary>
		void SelectMode()
		{
			if (actionMode != ProjectFile.Mode.None)
			{
				rbModePCSC.Checked = rbModePCSC.Enabled && actionMode == ProjectFile.Mode.PCSC;
				rbModeRdrHID.Checked = rbModeRdrHID.Enabled && actionMode == ProjectFile.Mode.RdrHID;
				rbModeRdrSerial.Checked = rbModeRdrSerial.Enabled && actionMode == ProjectFile.Mode.RdrSerial;
				rbModeRdrTelnet.Checked = rbModeRdrTelnet.Enabled && actionMode == ProjectFile.Mode.RdrTelnet;
				rbModeNortaVexWrite.Checked = rbModeNortaVexWrite.Enabled && (actionMode == ProjectFile.Mode.NortaVexV1 || actionMode == ProjectFile.Mode.NortaVexV2);
				rbModeNortaVexErase.Checked = rbModeNortaVexErase.Enabled && actionMode == ProjectFile.Mode.NortaVexErase;
				rbModeNortaVexRead.Checked = rbModeNortaVexRead.Enabled && actionMode == ProjectFile.Mode.NortaVexRead;
			}
			else
			{
				// With no mode given, the first enabled button in this order wins; card write
				// maps to the card format the project supports.
				if (rbModePCSC.Enabled) { rbModePCSC.Checked = true; actionMode = ProjectFile.Mode.PCSC; }
				else if (rbModeRdrHID.Enabled) { rbModeRdrHID.Checked = true; actionMode = ProjectFile.Mode.RdrHID; }
				else if (rbModeRdrSerial.Enabled) { rbModeRdrSerial.Checked = true; actionMode = ProjectFile.Mode.RdrSerial; }
				else if (rbModeRdrTelnet.Enabled) { rbModeRdrTelnet.Checked = true; actionMode = ProjectFile.Mode.RdrTelnet; }
				else if (rbModeNortaVexWrite.Enabled) { rbModeNortaVexWrite.Checked = true; actionMode = SelectedMode(); }
				else if (rbModeNortaVexErase.Enabled) { rbModeNortaVexErase.Checked = true; actionMode = ProjectFile.Mode.NortaVexErase; }
				else if (rbModeNortaVexRead.Enabled) { rbModeNortaVexRead.Checked = true; actionMode = ProjectFile.Mode.NortaVexRead; }
			}
		}
		
		/// <summary>
		/// The buttons are read in a fixed order; the first checked one decides, and None is
		/// returned when none is checked.
		/// </summary>
		ProjectFile.Mode SelectedMode()
		{
			if (rbModePCSC.Checked)
                return ProjectFile.Mode.PCSC;
			if (rbModeRdrHID.Checked)
                return ProjectFile.Mode.RdrHID;
			if (rbModeRdrSerial.Checked)
                return ProjectFile.Mode.RdrSerial;
			if (rbModeRdrTelnet.Checked)
                return ProjectFile.Mode.RdrTelnet;
			// The write button reports NortaVexV2 when it was asked for or is the only format the
			// project supports, else NortaVexV1.
			if (rbModeNortaVexWrite.Checked)
                return (actionMode == ProjectFile.Mode.NortaVexV2 || (projectFile != null && !projectFile.SupportedModes.Contains(ProjectFile.Mode.NortaVexV1))) ? ProjectFile.Mode.NortaVexV2 : ProjectFile.Mode.NortaVexV1;
			if (rbModeNortaVexErase.Checked)
                return ProjectFile.Mode.NortaVexErase;
			if (rbModeNortaVexRead.Checked)
                return ProjectFile.Mode.NortaVexRead;
			return ProjectFile.Mode.None;
		}

		
		/// <summary>
		/// CheckedChanged fires on both the button being unchecked and the one being checked, so
		/// this can run more than once per switch. Each run re-reads the buttons, so the last run
		/// reflects the final selection.
		/// </summary>
		void RbModeCheckedChanged(object sender, EventArgs e)
		{
			actionMode = SelectedMode();

            switch (actionMode)
            {
                // Reader modes fill the combo from their own source, while Telnet shows the
                // free-text address box instead. PCSC passes true to RefreshPCSC and the card
                // modes pass false.
                case ProjectFile.Mode.PCSC:
                    RefreshPCSC(true);
                    eDevice.Visible = false;
                    cbDevice.Visible = true;
                    break;
                case ProjectFile.Mode.RdrHID:
                    RefreshHID();
                    eDevice.Visible = false;
                    cbDevice.Visible = true;
                    break;
                case ProjectFile.Mode.RdrSerial:
                    RefreshRdrSerial();
                    eDevice.Visible = false;
                    cbDevice.Visible = true;
                    break;
                case ProjectFile.Mode.RdrTelnet:
                    cbDevice.Visible = false;
                    eDevice.Visible = true;
                    break;
                case ProjectFile.Mode.NortaVexV1:
                case ProjectFile.Mode.NortaVexV2:
                case ProjectFile.Mode.NortaVexErase:
                case ProjectFile.Mode.NortaVexRead:
                    RefreshPCSC(false);
                    eDevice.Visible = false;
                    cbDevice.Visible = true;
                    break;
            }
            UpdateStatus();
		}

		/// <summary>
		/// The helper returns both the list and the index to select for the current deviceName.
		/// Setting SelectedIndex raises SelectedIndexChanged, which re-runs UpdateStatus.
		/// </summary>
		void RefreshPCSC(bool skip_card_present)
		{
			List<string> deviceList;
			int index;

			ReaderHelperClass.MakePCSCDeviceList(out deviceList, out index, deviceName, skip_card_present);

			cbDevice.Items.Clear();
			foreach (string s in deviceList)
				cbDevice.Items.Add(s);
			
			cbDevice.SelectedIndex = index;
		}
		
		void RefreshHID()
		{
			List<string> deviceList;
			int index;

			ReaderHelperClass.MakeRFIDScannerDeviceList(out deviceList, out index, deviceName);

			cbDevice.Items.Clear();
			foreach (string s in deviceList)
				cbDevice.Items.Add(s);
			
			cbDevice.SelectedIndex = index;
		}
		
		/// <summary>
		/// Picks the entry whose PortName equals deviceName, and otherwise the first entry. For
		/// ports A and B with deviceName equal to B's port name, index 1 is chosen; with no match,
		/// index 0 is chosen.
		/// </summary>
		void RefreshRdrSerial()
		{
			commList = VeldaNix.LibCs.Windows.Serial.EnumCommPorts();
			cbDevice.Items.Clear();

			// A null list leaves the combo empty with no selection, so UpdateStatus keeps the
			// previous deviceName.
			if(commList != null)
            {
				for (int i = 0; i < commList.Count; i++)
				{
					cbDevice.Items.Add(commList[i].Name);
					if (!string.IsNullOrEmpty(deviceName))
						if (commList[i].PortName == deviceName)
							cbDevice.SelectedIndex = i;
				}
			}
			if (string.IsNullOrEmpty(deviceName) && cbDevice.Items.Count == 1)
				cbDevice.SelectedIndex = 0;
			if (cbDevice.SelectedIndex == (-1) && cbDevice.Items.Count > 0)
				cbDevice.SelectedIndex = 0;
		}
        
        /// <summary>
        /// If the dialog is cancelled, the previous filename is reloaded. With none set, SelectFile
        /// returns false and the error message is shown.
        /// </summary>
        void LkFilenameLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                projectFilename = openFileDialog1.FileName;
            }
			Cursor.Current = Cursors.WaitCursor;
			if (!SelectFile())
			{
				MessageBox.Show(this, Translations.ErrorOpeningFile);
			}
			else
			{
				SelectMode();
			}
			Cursor.Current = Cursors.Default;
        }
		
		/// <summary>
		/// Builds a reader for the current mode and device, then passes the project, mode, reader,
		/// device and PIN to the write dialog. The project may be null for erase or read. Success
		/// means the dialog returned OK; a failure is only logged, and the form stays open.
		/// </summary>
		void BtnProgramClick(object sender, EventArgs e)
		{
			bool success = false;
			
			if (actionMode != ProjectFile.Mode.None)
			{
				Reader r = Reader.Create(actionMode, deviceName);
				
				WriteToReaderForm frm = new WriteToReaderForm();
				frm.Prepare(projectFile, actionMode, r, deviceName, userPinOrPassword);
				success = (frm.ShowDialog(this) == DialogResult.OK);
			}
			
			if (success)
			{
				Logger.Trace("Success");

				if (runMode == SimpleRunMode.Autorun)
					this.Close();
			}
			else
			{
				Logger.Trace("Failure");
			}
		}
		
		void CbDeviceSelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateStatus();
		}
		
		void EDeviceTextChanged(object sender, EventArgs e)
		{
			UpdateStatus();
		}
	}
}
