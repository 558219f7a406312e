/*
 * Loads a products configuration and a project file, lets the user pick one write mode and a
 * target device, and then runs the write. When the form is shown, the configuration is built
 * first. SelectFile then loads the project and enables the mode radios it supports, and SelectMode
 * checks one of them. RbModeCheckedChanged fills the device list for that mode. UpdateStatus reads
 * the device from the visible control and enables the program button, and it runs again after
 * every mode, file or device change. The fields actionMode, deviceName, projectFile and commPorts
 * are shared by all of these handlers.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using VeldaNix.PCSC;
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;
using VeldaNix.LibCs.Windows.Forms;

using MultiConf.Classes;
using MultiConf.Forms;

namespace MultiConf.Forms
{
	public partial class SimpleForm : Form
	{
		/// <summary>
		/// In Autorun the form presses the program button itself once shown, but only if it is
		/// enabled, and closes after a successful write; the shown code treats None and Interactive
		/// alike.
		/// </summary>
		public enum SimpleRunMode {
			None,
			Interactive,
			Autorun
		}
		
		private SimpleRunMode runMode;
		
		private String productsFilename;
		private String projectFilename;
		/// <summary>
		/// Starts as the mode requested by the caller and is replaced by SelectedMode on every
		/// radio change; None keeps the program button disabled.
		/// </summary>
		private ProjectFile.Mode actionMode;
		
		/// <summary>
		/// The starting value is the preferred device that the Refresh methods try to preselect;
		/// UpdateStatus later overwrites it from the controls.
		/// </summary>
		private String deviceName;
		private String userPinOrPassword;
		/// <summary>
		/// Filled by RefreshRdrSerial in the same order as the cbDevice items, so a selected index
		/// also indexes this list; it matches the box only after a serial refresh.
		/// </summary>
		private List<Serial.CommPortInfo> commPorts;

		private MainConfiguration mainConfiguration;
		/// <summary>
		/// Stays null until SelectFile loads a project, and is reset to null if loading fails.
		/// </summary>
		private ProjectFile projectFile;

		public SimpleForm(SimpleRunMode runMode, String productsFilename, String projectFilename, ProjectFile.Mode actionMode, string deviceName, string userPinOrPassword)
		{
			// Must run first because eDevice only exists afterwards; setting its text below may
			// already raise EDeviceTextChanged and so run UpdateStatus.
			this.InitializeComponent();
			
			this.runMode = runMode;
			this.productsFilename = productsFilename;
			this.projectFilename = projectFilename;
			this.actionMode = actionMode;
			
			this.deviceName = deviceName;
			this.userPinOrPassword = userPinOrPassword;
			// The network mode takes its address from this box
			this.eDevice.Text = deviceName;

			System.Diagnostics.FileVersionInfo versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
			this.Text = versionInfo.CompanyName + " " + versionInfo.FileDescription + " " + versionInfo.FileVersion + " (Simple mode)";
		}

		private void SimpleFormShown(object sender, System.EventArgs e)
		{
			// Built before SelectFile, which passes it to the ProjectFile it creates.
			this.mainConfiguration = new MainConfiguration(this.productsFilename);

			this.SelectFile();
			this.SelectMode();
			// Called directly because SelectMode raises CheckedChanged only for radios whose state
			// actually changed, so the device list might otherwise stay empty.
			this.RbModeCheckedChanged(sender, e);
			
			this.UpdateStatus();
			
			if (runMode == SimpleRunMode.Autorun && btnProgram.Enabled)
			{
				this.BtnProgramClick(sender, e);
			}
		}

		/// <summary>
		/// The only place that enables btnProgram: ok starts true and each failed check clears it.
		/// </summary>
		private void UpdateStatus()
		{
			bool ok = true;
			
			// The nortavex erase and read modes work without a project file; every other mode
			// needs one loaded.
			if (this.projectFile == null && actionMode != ProjectFile.Mode.NortaVexErase && actionMode != ProjectFile.Mode.NortaVexRead)
			{
				ok = false;
			}
			
			if (this.actionMode == ProjectFile.Mode.None)
			{
				ok = false;
			}
			
			// Network mode takes the device from the free text box; the other modes take it from
			// the list, the serial modes as the port name behind the shown name. With no list
			// selection, the earlier name, possibly from the constructor, is kept.
			if (this.actionMode == ProjectFile.Mode.RdrTelnet)
			{
				this.deviceName = eDevice.Text;
			}
			else if (this.cbDevice.SelectedIndex >= 0 && (this.actionMode == ProjectFile.Mode.RdrSerial || this.actionMode == ProjectFile.Mode.OSDPSerial))
			{
				// Serial combo items show a display name, so the port name is looked up by the
				// same index in commPorts.
				this.deviceName = commPorts[cbDevice.SelectedIndex].PortName;
			}
			else if (this.cbDevice.SelectedIndex >= 0)
			{
				this.deviceName = cbDevice.Text;
			}
				
			// This catches both a null name passed to the constructor and an empty address box.
			if (String.IsNullOrEmpty(this.deviceName))
			{
				ok = false;
			}
			
			this.btnProgram.Enabled = ok;
			// The focus stays in the address box while it is typed into.
			if (this.btnProgram.Enabled && !this.eDevice.Focused)
			{
				this.btnProgram.Focus();
			}
		}
		
		/// <summary>
		/// Returns false when no file name is set or loading fails. With no file, only the erase
		/// and read requests lock the radios to their own mode; other modes leave the radios as
		/// they are.
		/// </summary>
		private bool SelectFile()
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
					rbModeOsdpSerial.Enabled = false;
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
					rbModeOsdpSerial.Enabled = false;
					rbModeNortaVexWrite.Enabled = false;
					rbModeNortaVexErase.Enabled = false;
					rbModeNortaVexRead.Enabled = true;
				}
				
				return false;
			}
			
			// The name is shown before loading, so it stays visible even if the load fails.
			this.eFilename.Text = projectFilename;
			
			// Each call builds a new ProjectFile, replacing any project loaded earlier.
			this.projectFile = new ProjectFile(this.mainConfiguration, null);
			string errorMessage;
			if (!this.projectFile.LoadFromFile(projectFilename, out errorMessage))
			{
				MessageBox.Show(this, errorMessage, T._("Failed to load the project file"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				goto failed;
			}
			
			if (!this.projectFile.CreateConfigurationTree(null, out errorMessage))
			{
				MessageBox.Show(this, errorMessage, T._("Failed to load the project file"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				goto failed;
			}
			
			// With a file loaded, erase and read are always disabled. Example: requesting
			// NortaVexErase with a file leaves no radio checked, SelectedMode returns None, and
			// the button stays disabled.
			this.rbModePCSC.Enabled = projectFile.SupportedModes.Contains(ProjectFile.Mode.PCSC);
			this.rbModeRdrHID.Enabled = projectFile.SupportedModes.Contains(ProjectFile.Mode.RdrHID);
			this.rbModeRdrSerial.Enabled = projectFile.SupportedModes.Contains(ProjectFile.Mode.RdrSerial);
			this.rbModeRdrTelnet.Enabled = projectFile.SupportedModes.Contains(ProjectFile.Mode.RdrTelnet);
			this.rbModeOsdpSerial.Enabled = projectFile.SupportedModes.Contains(ProjectFile.Mode.OSDPSerial);
			this.rbModeNortaVexWrite.Enabled = projectFile.SupportedModes.Contains(ProjectFile.Mode.NortaVexV1) || projectFile.SupportedModes.Contains(ProjectFile.Mode.NortaVexV2);
			this.rbModeNortaVexErase.Enabled = false;
			this.rbModeNortaVexRead.Enabled = false;

			this.UpdateStatus();

			return true;
			
		failed:
			projectFile = null;
			this.UpdateStatus();
			return false;
		}

		/// <summary>
		/// With a requested mode, only its radio is checked, and only if it is enabled. With None,
		/// the first enabled radio in the order PCSC, HID, serial, telnet, write, erase, read, OSDP
		/// is chosen. For example, a project supporting only RdrSerial and OSDPSerial gets
		/// RdrSerial.
		/// </summary>
		private void SelectMode()
		{
			if (actionMode != ProjectFile.Mode.None)
			{
				this.rbModePCSC.Checked = this.rbModePCSC.Enabled && (actionMode == ProjectFile.Mode.PCSC);
				this.rbModeRdrHID.Checked = this.rbModeRdrHID.Enabled && (actionMode == ProjectFile.Mode.RdrHID);
				this.rbModeRdrSerial.Checked = this.rbModeRdrSerial.Enabled && (actionMode == ProjectFile.Mode.RdrSerial);
				this.rbModeRdrTelnet.Checked = this.rbModeRdrTelnet.Enabled && (actionMode == ProjectFile.Mode.RdrTelnet);
				this.rbModeOsdpSerial.Checked = this.rbModeOsdpSerial.Enabled && (actionMode == ProjectFile.Mode.OSDPSerial);
				this.rbModeNortaVexWrite.Checked = this.rbModeNortaVexWrite.Enabled && (actionMode == ProjectFile.Mode.NortaVexV1 || actionMode == ProjectFile.Mode.NortaVexV2);
				this.rbModeNortaVexErase.Checked = this.rbModeNortaVexErase.Enabled && (actionMode == ProjectFile.Mode.NortaVexErase);
				this.rbModeNortaVexRead.Checked = this.rbModeNortaVexRead.Enabled && (actionMode == ProjectFile.Mode.NortaVexRead);
			}
			else if (this.rbModePCSC.Enabled)
			{
				this.rbModePCSC.Checked = true;
				actionMode = ProjectFile.Mode.PCSC;
			}
			else if (this.rbModeRdrHID.Enabled)
			{
				this.rbModeRdrHID.Checked = true;
				actionMode = ProjectFile.Mode.RdrHID;
			}
			else if (this.rbModeRdrSerial.Enabled)
			{
				this.rbModeRdrSerial.Checked = true;
				actionMode = ProjectFile.Mode.RdrSerial;
			}
			else if (this.rbModeRdrTelnet.Enabled)
			{
				this.rbModeRdrTelnet.Checked = true;
				actionMode = ProjectFile.Mode.RdrTelnet;
			}
			else if (this.rbModeNortaVexWrite.Enabled)
			{
				this.rbModeNortaVexWrite.Checked = true;
				// The write radio stands for both V1 and V2; the default picked here is V1.
				actionMode = ProjectFile.Mode.NortaVexV1;
			}
			else if (this.rbModeNortaVexErase.Enabled)
			{
				this.rbModeNortaVexErase.Checked = true;
				actionMode = ProjectFile.Mode.NortaVexErase;
			}
			else if (this.rbModeNortaVexRead.Enabled)
			{
				this.rbModeNortaVexRead.Checked = true;
				actionMode = ProjectFile.Mode.NortaVexRead;
			}
			else if (this.rbModeOsdpSerial.Enabled)
			{
				this.rbModeOsdpSerial.Checked = true;
				actionMode = ProjectFile.Mode.OSDPSerial;
			}
		}
		
		/// <summary>
		/// Returns the first checked radio in this fixed order, or None when no radio is checked.
		/// </summary>
		private ProjectFile.Mode SelectedMode()
		{
			if (this.rbModePCSC.Checked)
				return ProjectFile.Mode.PCSC;
			if (this.rbModeRdrHID.Checked)
				return ProjectFile.Mode.RdrHID;
			if (this.rbModeRdrSerial.Checked)
				return ProjectFile.Mode.RdrSerial;
			if (this.rbModeRdrTelnet.Checked)
				return ProjectFile.Mode.RdrTelnet;
			// The write radio always maps to NortaVexV1, so a NortaVexV2 request becomes V1
			// once this handler runs.
			if (this.rbModeNortaVexWrite.Checked)
				return ProjectFile.Mode.NortaVexV1;
			if (this.rbModeNortaVexErase.Checked)
				return ProjectFile.Mode.NortaVexErase;
			if (this.rbModeNortaVexRead.Checked)
				return ProjectFile.Mode.NortaVexRead;
			if (this.rbModeOsdpSerial.Checked)
				return ProjectFile.Mode.OSDPSerial;
			return ProjectFile.Mode.None;
		}

		private void RbModeCheckedChanged(object sender, EventArgs e)
		{
			actionMode = this.SelectedMode();
			
			switch (actionMode)
			{
				case ProjectFile.Mode.PCSC:
					// Reader configuration passes true and the nortavex modes pass false, so
					// the two lists can differ.
					RefreshPCSC(true);
					this.eDevice.Visible = false;
					this.cbDevice.Visible = true;
					break;
				case ProjectFile.Mode.RdrHID:
					RefreshHID();
					this.eDevice.Visible = false;
					this.cbDevice.Visible = true;
					break;
				case ProjectFile.Mode.RdrSerial:
				case ProjectFile.Mode.OSDPSerial:
					RefreshRdrSerial();
					this.eDevice.Visible = false;
					this.cbDevice.Visible = true;
					break;
				case ProjectFile.Mode.RdrTelnet:
					// No list refresh happens here: cbDevice keeps its old items, but UpdateStatus
					// reads eDevice first in this mode.
					this.cbDevice.Visible = false;
					this.eDevice.Visible = true;
					break;
				case ProjectFile.Mode.NortaVexV1:
				case ProjectFile.Mode.NortaVexErase:
				case ProjectFile.Mode.NortaVexRead:
					RefreshPCSC(false);
					this.eDevice.Visible = false;
					this.cbDevice.Visible = true;
					break;
			}
			this.UpdateStatus();
		}
		
		/// <summary>
		/// The helper builds the names and a preferred index from the current deviceName. Setting
		/// SelectedIndex raises CbDeviceSelectedIndexChanged, so UpdateStatus may replace
		/// deviceName right away.
		/// </summary>
		private void RefreshPCSC(bool skip_card_present)
		{
			List<string> deviceList;
			int preferredIndex;
			
			ReaderHelperClass.MakePCSCDeviceList(out deviceList, out preferredIndex, this.deviceName, skip_card_present);
			
			this.cbDevice.Items.Clear();
			foreach (string deviceName in deviceList)
			{
				this.cbDevice.Items.Add(deviceName);
			}
			// preferredIndex goes straight to SelectedIndex, so the helper must return -1 or a
			// valid index into deviceList.
			this.cbDevice.SelectedIndex = preferredIndex;
		}

		private void RefreshHID()
		{
			List<string> deviceList;
			int preferredIndex;
			
			ReaderHelperClass.MakeRFIDScannerDeviceList(out deviceList, out preferredIndex, this.deviceName);
			
			this.cbDevice.Items.Clear();
			foreach (string deviceName in deviceList)
			{
				this.cbDevice.Items.Add(deviceName);
			}
			this.cbDevice.SelectedIndex = preferredIndex;
		}

		private void RefreshRdrSerial()
		{
			commPorts = Serial.EnumCommPorts();
			
			this.cbDevice.Items.Clear();
			// A null result from the enumeration simply leaves the box empty.
			if (commPorts != null)
			{
				for (int i = 0; i < commPorts.Count; i++)
				{
					this.cbDevice.Items.Add(commPorts[i].Name);
					// The saved name is matched against the port name, not the display name in the
					// box.
					if (!String.IsNullOrEmpty(this.deviceName) && commPorts[i].PortName == this.deviceName)
						this.cbDevice.SelectedIndex = i;
				}
			}
			
			if (String.IsNullOrEmpty(this.deviceName) && this.cbDevice.Items.Count == 1)
				this.cbDevice.SelectedIndex = 0;
			
			// When no port matches, the first one is taken. Example: deviceName "COM7" with ports
			// COM1 and COM3 selects COM1, which UpdateStatus then stores as deviceName.
			if (this.cbDevice.SelectedIndex == -1 && this.cbDevice.Items.Count > 0)
				this.cbDevice.SelectedIndex = 0;
		}

		/// <summary>
		/// Cancelling the dialog keeps and reloads the previous file name. If no file was ever
		/// chosen, SelectFile fails and the error box appears.
		/// </summary>
		void LkFilenameLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (this.openFileDialog1.ShowDialog(this) == DialogResult.OK)
			{
				projectFilename = this.openFileDialog1.FileName;
			}

			// Loading may take a while, so the wait cursor covers both the load and the mode
			// selection.
			Cursor.Current = Cursors.WaitCursor;
			if (!this.SelectFile())
			{
				MessageBox.Show(this, T._("Failed to open the specified file"));
			}
			else
			{
				this.SelectMode();
			}
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// NortaVex modes go to the wizard; every other mode except None writes through a new
		/// Reader in WriteToReaderForm, where an OK result counts as success. A failure is only
		/// logged and the form stays open.
		/// </summary>
		void BtnProgramClick(object sender, System.EventArgs e)
		{
			bool success = false;
			
			if (actionMode == ProjectFile.Mode.NortaVexV1 || actionMode == ProjectFile.Mode.NortaVexV2 || actionMode == ProjectFile.Mode.NortaVexErase || actionMode == ProjectFile.Mode.NortaVexRead)
			{
				// A NortaVex card is written by the wizard; Reader.Create has no reader for it.
				success = MultiConf.Wizards.WizardNortaVex.Run(this, projectFile, actionMode, deviceName, runMode == SimpleRunMode.Autorun);
			}
			else if (actionMode != ProjectFile.Mode.None)
			{
				Reader reader = Reader.Create(actionMode, deviceName);
				WriteToReaderForm form = new WriteToReaderForm();
				form.Prepare(projectFile, actionMode, reader, deviceName, userPinOrPassword);
				
				success = (form.ShowDialog(this) == DialogResult.OK);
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
		
		/// <summary>
		/// Every device change in the box goes through UpdateStatus, which stores the new
		/// deviceName and re-enables the button as needed.
		/// </summary>
		void CbDeviceSelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.UpdateStatus();
		}

		/// <summary>
		/// Typing an address updates deviceName through UpdateStatus, which does not take focus
		/// away from the box.
		/// </summary>
		void EDeviceTextChanged(object sender, System.EventArgs e)
		{
			this.UpdateStatus();
		}
	}
}
