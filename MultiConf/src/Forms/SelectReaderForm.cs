/*
 * A modal dialog where the user picks a reader transport and then one device or address for it.
 * The caller must fill SupportedModes before the form is shown; it may also preset Mode,
 * deviceName and the PC/SC flag. When the dialog closes with OK, the caller reads Mode and
 * deviceName. On Shown, the form lays out the radio buttons, checks a default, and routes through
 * rbCheckChanged into ApplyMode, which shows one panel and fills its list. Each list's selection
 * handler rewrites deviceName and OK's enabled state, and a double-click accepts. The Bluetooth
 * scan runs asynchronously and ends in a callback that is marshalled back to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
//
using static MultiConf.Classes.ProjectFile;
using MultiConf.Classes;
using VeldaNix.LibCs.Windows;
using VeldaNix.Bluetooth;
using BLE = VeldaNix.Bluetooth.BLE;
using VeldaNix.LibCs;


namespace MultiConf.Forms
{
	public class SelectReaderForm : Form
	{
		/// <summary>
		/// Holds the preselected mode on entry. After Shown it is recomputed from whichever radio
		/// is checked, and it becomes Mode.None when none is.
		/// </summary>
		public Mode Mode;
		/// <summary>
		/// Read by SelectReaderFormShown with no null check, so it must be assigned before the form
		/// is shown.
		/// </summary>
		public List<Mode> SupportedModes;
		/// <summary>
		/// On entry it is the name used to preselect a list entry. On exit it is the PC/SC or HID
		/// item text, the BLE address, the serial PortName or the telnet text, depending on the
		/// mode. It is null whenever the active list has no single selection or the address box is
		/// empty.
		/// </summary>
		public string deviceName;

		/// <summary>
		/// Holds the shared WindowsAdapter instance once a Bluetooth refresh has opened it, and is
		/// set back to null if Open fails.
		/// </summary>
		BLE.Adapter bleAdapter;
		/// <summary>
		/// Holds the ports from the last enumeration, in the same order as lvRdrSerial's items.
		/// LvRdrSerialSelectedIndexChanged relies on that order to map a list index back to a
		/// PortName.
		/// </summary>
		List<Serial.CommPortInfo> serialPorts;

		private IContainer components = null;
		private Label lbRdrSerial;
		private ListBox lvRdrSerial;
		private Panel pRdrSerial;
		private Label lbRdrTelnetAddress;
		private TextBox eRdrTelnetAddress;
		private Panel pRdrTelnet;
		private Label lbHIDReaders;
		private ListBox lvHIDReaders;
		private Panel pHID;
		private ListBox lvPCSCReaders;
		private Button btnRefresh;
		private Panel pPCSC;
		private RadioButton rbPCSC;
		private Label lbInstructions;
		private RadioButton rbHID;
		private RadioButton rbRDR_Serial;
		private RadioButton rbRDR_Telnet;
		private RadioButton rbSpringProx;
		private Button btnOK;
		private Button btnCancel;
		private Label lbPCSCReaders;
		private Panel pMain;
		private Panel pBottom;
		private Panel pTop;
		private RadioButton rbBluetoothLE;
		private Panel pBluetoothLE;
		private ListBox lvBluetoothLEDevices;
		private Label lbBluetoothLEDevices;
		private RadioButton rbOSDP_Serial;

		/// <summary>
		/// Sets the flag that RefreshPCSC passes to MakePCSCDeviceList. It must be called before
		/// the form is shown to affect the first fill, because ApplyMode lists PC/SC readers from
		/// Shown.
		/// </summary>
		public void SetRefreshPcscNonEmpty(bool skip)
		{
			skip_card_present_pcsc = skip;
		}

		bool skip_card_present_pcsc = true;

		public SelectReaderForm()
		{
            InitializeComponent();
            // Set after InitializeComponent, so it takes precedence over the height applied from
            // the form's resources.
            this.Height = 454;
        }

        void SelectReaderFormShown(object sender, EventArgs e)
		{
			// Visible radios are packed left to right in 100-pixel slots starting at 14, so hidden
			// modes leave no gaps. For example, if only PCSC and RdrSerial are supported, PCSC
			// sits at 14 and RdrSerial at 114.
			int radio_left = 14;
			int radio_width = 100;

            // Clearing these first means the switch below starts with no radio checked among these
            // six.
            rbPCSC.Checked = false;
			rbBluetoothLE.Checked = false;
			rbHID.Checked = false;
			rbRDR_Serial.Checked = false;
			rbRDR_Telnet.Checked = false;
			rbSpringProx.Checked = false;
			
            // Enabled and Visible both follow membership in SupportedModes, so an unsupported mode
            // can neither be seen nor picked.
            rbPCSC.Enabled = rbPCSC.Visible = SupportedModes.Contains(Mode.PCSC);
            if (rbPCSC.Visible)
			{
				rbPCSC.Left = radio_left;
				radio_left += radio_width;
			}
			
			rbBluetoothLE.Enabled = rbBluetoothLE.Visible = SupportedModes.Contains(Mode.BluetoothLE);
			if (rbBluetoothLE.Visible)
			{
				rbBluetoothLE.Left = radio_left;
				radio_left += radio_width;
			}
			
			rbHID.Enabled = rbHID.Visible = SupportedModes.Contains(Mode.RdrHID);
			if (rbHID.Visible)
			{
				rbHID.Left = radio_left;
				radio_left += radio_width;
			}
			
			rbRDR_Serial.Enabled = rbRDR_Serial.Visible = SupportedModes.Contains(Mode.RdrSerial);
			if (rbRDR_Serial.Visible)
			{
				rbRDR_Serial.Left = radio_left;
				radio_left += radio_width;
			}
			
			rbRDR_Telnet.Enabled = rbRDR_Telnet.Visible = SupportedModes.Contains(Mode.RdrTelnet);
			if (rbRDR_Telnet.Visible)
			{
				rbRDR_Telnet.Left = radio_left;
				radio_left += radio_width;
			}
			
			rbSpringProx.Enabled = rbSpringProx.Visible = SupportedModes.Contains(Mode.SpringProx);
			if (rbSpringProx.Visible)
			{
				rbSpringProx.Left = radio_left;
				radio_left += radio_width;
			}

            rbOSDP_Serial.Enabled = rbOSDP_Serial.Visible = SupportedModes.Contains(Mode.OSDPSerial);
            if (rbOSDP_Serial.Visible)
            {
                rbOSDP_Serial.Left = radio_left;
                radio_left += radio_width;
            }

            for (int i = 0; i < SupportedModes.Count; i++)
			{
				Logger.Trace("Adding mode: " + SupportedModes[i].ToString());
			}

			// Default mode will be the first one in the list
			for (int i = 0; i < SupportedModes.Count; i++)
			{
				// Unless Mode is NortaVexV1 or NortaVexV2, the first supported mode replaces
				// the incoming Mode on the first pass; with an empty list Mode is kept.
				if ((Mode != Mode.NortaVexV1) && (Mode != Mode.NortaVexV2))
				{
					Mode = SupportedModes[i];
					Logger.Trace("Taking default mode: " + Mode.ToString());
					break;
				}
			}
			// Checking a radio raises its CheckedChanged event, which runs rbCheckChanged and then
			// ApplyMode for that mode.
			switch (Mode)
			{
				case Mode.PCSC:
					rbPCSC.Checked = true; break;
				case Mode.BluetoothLE:
					rbBluetoothLE.Checked = true; break;
				case Mode.RdrHID:
					rbHID.Checked = true; break;
				case Mode.RdrSerial:
					rbRDR_Serial.Checked = true; break;
				case Mode.RdrTelnet:
					rbRDR_Telnet.Checked = true; break;
				case Mode.SpringProx:
					rbSpringProx.Checked = true; break;
				case Mode.OSDPSerial:
					rbOSDP_Serial.Checked = true; break;
			}

			// Also runs the mapping when the switch checked nothing, for example when Mode has no
			// radio of its own. In that case Mode becomes None and every panel stays hidden.
			rbCheckChanged(sender, e);
		}

        private void BtnOKClick(object sender, EventArgs e)
        {
            // Assigning DialogResult on a modally shown form closes it. The double-click handlers
            // reuse this method to accept.
            DialogResult = DialogResult.OK;
        }

        private void BtnCancelClick(object sender, EventArgs e)
        {
            // The designer also assigns DialogResult.Cancel to btnCancel itself, so this repeats
            // the same result.
            DialogResult = DialogResult.Cancel;
        }

        private void RefreshPCSC()
        {
            List<string> lstDevices;
            int foundDeviceIndex;
            // The helper returns the display list plus the index of the entry to preselect,
            // presumably matched against deviceName.
            ReaderHelperClass.MakePCSCDeviceList(out lstDevices, out foundDeviceIndex, deviceName, skip_card_present_pcsc);
            lvPCSCReaders.Items.Clear();
            foreach (string device in lstDevices)
                lvPCSCReaders.Items.Add(device);
            // The index must be -1 or a valid index into the list. Setting it raises
            // SelectedIndexChanged, which is how deviceName and OK get updated for PC/SC.
            lvPCSCReaders.SelectedIndex = foundDeviceIndex;
        }

        private void OnBleScanTerminated(BLE.DeviceInfo[] deviceInfoList)
        {
            // This is executed in the context of the BleAdapter, hence we
            //  need to post the task to the MMI thread if we need to acces some object member
            if (InvokeRequired)
            {
                // Invoke is synchronous, so this re-enters the method on the UI thread and then
                // returns without running the rest a second time.
                Invoke(new BLE.Adapter.ScanTerminatedCallback(OnBleScanTerminated), new object[] { deviceInfoList });
                return;
            }

            // Undoes the disabling and wait cursor that RefreshBluetoothLE applied before starting
            // the scan.
            Enabled = true;
            Cursor.Current = Cursors.Default;

            lvBluetoothLEDevices.Items.Clear();
            // Lets the cleared list repaint before a message box can block the UI thread.
            Application.DoEvents();

            // A null list means the scan itself failed; an empty array means it ran but found
            // nothing.
            if (deviceInfoList == null)
            {
                MessageBox.Show(this, "Failed to scan for Bluetooth Smart devices. Please verify the computer's Bluetooth Smart interface, and try again.", AppUtils.ApplicationTitle(false), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (deviceInfoList.Length == 0)
            {
                MessageBox.Show(this, "No compliant Bluetooth Smart device found. Please verify that your device is turned ON and not already connected to another host.", AppUtils.ApplicationTitle(false), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                for (int i = 0; i < deviceInfoList.Length; i++)
                {
                    BLE.DeviceInfo deviceInfo = deviceInfoList[i];

                    // Each item reads as the address, a space, the quoted name, then the status.
                    // LvBluetoothLEDevicesSelectedIndexChanged keeps only the text before the
                    // first space, so the address must come first and contain no space.
                    string item_text = "";

                    item_text = item_text + deviceInfo.Address.ToString();
                    item_text = item_text + " \"" + deviceInfo.GetNameString() + "\"";
                    item_text = item_text + " (Status=" + deviceInfo.GetStatusString() + ")";

                    lvBluetoothLEDevices.Items.Add(item_text);
                }
            }
        }

        private void RefreshBluetoothLE()
        {
            // The wait cursor and disabled form stay in place until OnBleScanTerminated runs,
            // which blocks a second refresh while a scan is in progress.
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();
            Enabled = false;

            bleAdapter = BLE.WindowsAdapter.Instance;

            // A failed Open closes and drops the adapter so the next refresh starts from the
            // shared instance again; the form is enabled again in this case.
            if (!bleAdapter.Open())
            {
                Enabled = true;
                Cursor.Current = Cursors.Default;
                MessageBox.Show("No access to the BLE interface!");
                bleAdapter.Close();
                bleAdapter = null;
                return;
            }

            // Returns at once; the list is filled later by the callback. Until the user picks an
            // entry, OK stays disabled because ApplyMode cleared it.
            bleAdapter.StartScan(3000, OnBleScanTerminated);
        }

        private void RefreshHID()
        {
            List<string> lstDevices;
            int foundDeviceIndex;
            // Works like RefreshPCSC, except that the helper takes no PC/SC flag.
            ReaderHelperClass.MakeRFIDScannerDeviceList(out lstDevices, out foundDeviceIndex, deviceName);
            lvHIDReaders.Items.Clear();
            foreach (string device in lstDevices)
                lvHIDReaders.Items.Add(device);
            lvHIDReaders.SelectedIndex = foundDeviceIndex;
        }

        /// <summary>
        /// Chooses a selection in three steps: an exact PortName match with deviceName, else the
        /// only port when deviceName is empty, else the first port. For example, with COM1 and COM3
        /// and deviceName "COM3" it selects index 1; with deviceName "COM9" it falls back to index
        /// 0.
        /// </summary>
        private void RefreshRdrSerial()
        {
            serialPorts = Serial.EnumCommPorts();
            lvRdrSerial.Items.Clear();
            // EnumCommPorts may return null, which is treated like an empty list.
            if (serialPorts != null)
            {
                for (int i = 0; i < serialPorts.Count; i++)
                {
                    lvRdrSerial.Items.Add(serialPorts[i].Name);
                    // The list shows Name, but the match is made on PortName, the same field that
                    // is written back into deviceName.
                    if (serialPorts[i].PortName == deviceName)
                        lvRdrSerial.SelectedIndex = i;
                }
            }

            if (string.IsNullOrEmpty(deviceName) && lvRdrSerial.Items.Count == 1)
                lvRdrSerial.SelectedIndex = 0;

            if (lvRdrSerial.SelectedIndex == -1 && lvRdrSerial.Items.Count > 0)
                lvRdrSerial.SelectedIndex = 0;
        }

        /// <summary>
        /// All seven radios share this handler, which recomputes Mode from every radio each time.
        /// The result is the same whichever radio raised the event, although one click can run
        /// ApplyMode more than once.
        /// </summary>
        private void rbCheckChanged(object sender, EventArgs e)
        {
            Mode = Mode.None;

            if (rbPCSC.Checked)
                Mode = Mode.PCSC;
            else if (rbBluetoothLE.Checked)
                Mode = Mode.BluetoothLE;
            else if (rbHID.Checked)
                Mode = Mode.RdrHID;
            else if (rbRDR_Serial.Checked)
                Mode = Mode.RdrSerial;
            else if (rbRDR_Telnet.Checked)
                Mode = Mode.RdrTelnet;
            else if (rbSpringProx.Checked)
                Mode = Mode.SpringProx;
            else if (rbOSDP_Serial.Checked)
                Mode = Mode.OSDPSerial;

            ApplyMode();
        }

        private void ApplyMode()
        {
            // Resets everything to hidden, with OK disabled, so each case below only turns on what
            // its mode needs.
            btnOK.Enabled = false;
            pPCSC.Visible = false;
            pBluetoothLE.Visible = false;
            pHID.Visible = false;
            pRdrSerial.Visible = false;
            pRdrTelnet.Visible = false;
            btnRefresh.Visible = false;

            switch (Mode)
            {
                case Mode.PCSC:

                    Logger.Trace("Listing PC/SC readers...");

                    pPCSC.Visible = true;
                    // Fill docking lets the visible panel take the space left between the top,
                    // main and bottom panels.
                    pPCSC.Dock = DockStyle.Fill;
                    btnRefresh.Visible = true;
                    RefreshPCSC();

                    break;

                case Mode.BluetoothLE:

                    Logger.Trace("Listing Bluetooth Smart devices...");

                    pBluetoothLE.Visible = true;
                    pBluetoothLE.Dock = DockStyle.Fill;
                    btnRefresh.Visible = true;
                    RefreshBluetoothLE();

                    break;

                case Mode.RdrHID:

                    Logger.Trace("Listing HID readers...");

                    pHID.Visible = true;
                    pHID.Dock = DockStyle.Fill;
                    btnRefresh.Visible = true;
                    RefreshHID();
                    btnOK.Enabled = true;

                    break;

                case Mode.RdrSerial:

                    Logger.Trace("Listing serial ports (RDR)...");

                    pRdrSerial.Visible = true;
                    pRdrSerial.Dock = DockStyle.Fill;
                    btnRefresh.Visible = true;
                    RefreshRdrSerial();
                    // Called explicitly because an empty port list raises no selection event.
                    // Without it, deviceName would keep its previous value.
                    LvRdrSerialSelectedIndexChanged(this, EventArgs.Empty);

                    break;

                case Mode.RdrTelnet:
                    pRdrTelnet.Visible = true;
                    pRdrTelnet.Dock = DockStyle.Fill;
                    // Setting the text fires ETelnetReaderTextChanged only when the text changes,
                    // so it is called again to set deviceName and OK from the stored address.
                    eRdrTelnetAddress.Text = AppConfig.ReadSettingString("TelnetAddr", "");
                    // The refresh button stays hidden in this mode, because the only input is the
                    // typed address.
                    ETelnetReaderTextChanged(this, EventArgs.Empty);
                    break;
                    
                case Mode.SpringProx:
                    Logger.Trace("Listing serial ports (Legacy)...");
                    break;

                case Mode.OSDPSerial:

                    Logger.Trace("Listing serial ports (ODSP)...");

                    // OSDP shares the serial panel and port list with RdrSerial; only Mode tells
                    // the two apart on return.
                    pRdrSerial.Visible = true;
                    pRdrSerial.Dock = DockStyle.Fill;
                    btnRefresh.Visible = true;
                    RefreshRdrSerial();
                    LvRdrSerialSelectedIndexChanged(this, EventArgs.Empty);

                    break;
                
            }
        }

        private void BtnRefreshClick(object sender, EventArgs e)
        {
            // Re-runs the fill for the current mode. Because deviceName already holds the current
            // pick, a device that is still present is selected again. Modes without a case here
            // have no list to refresh.
            switch (Mode)
            {
                case Mode.PCSC:
                    RefreshPCSC();
                    break;
                case Mode.BluetoothLE:
                    RefreshBluetoothLE();
                    break;
                case Mode.RdrHID:
                    RefreshHID();
                    break;
                case Mode.RdrSerial:
                case Mode.OSDPSerial:
                    RefreshRdrSerial();
                    break;
                
            }
        }

        private void LvPCSCReadersSelectedIndexChanged(object sender, EventArgs e)
        {
            // Exactly one selected item enables OK. Anything else, such as a list emptied by a
            // refresh, clears deviceName and disables OK.
            if (lvPCSCReaders.SelectedItems.Count == 1)
            {
                this.deviceName = (string)lvPCSCReaders.SelectedItem;
                btnOK.Enabled = true;
            }
            else
            {
                this.deviceName = null;
                btnOK.Enabled = false;
            }
        }

        private void LvPCSCReadersDoubleClick(object sender, EventArgs e)
        {
            // Re-syncs deviceName first, and accepts only when a single entry is selected, so a
            // double-click on empty space does not close the dialog.
            LvPCSCReadersSelectedIndexChanged(sender, e);
            if (btnOK.Enabled)
                BtnOKClick(sender, e);
        }

        private void LvBluetoothLEDevicesSelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvBluetoothLEDevices.SelectedItems.Count == 1)
            {
                // Takes the text before the first space, which is the address written first by
                // OnBleScanTerminated.
                string[] fields = ((string)(lvBluetoothLEDevices.SelectedItem)).Split(' ');
                this.deviceName = fields[0];

                btnOK.Enabled = true;
            }
            else
            {
                this.deviceName = null;
                btnOK.Enabled = false;
            }
        }

        private void LvBluetoothLEDevicesDoubleClick(object sender, EventArgs e)
        {
            LvBluetoothLEDevicesSelectedIndexChanged(sender, e);
            if (btnOK.Enabled)
                BtnOKClick(sender, e);
        }


        private void LvHIDReadersSelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvHIDReaders.SelectedItems.Count == 1)
            {
                this.deviceName = (string)lvHIDReaders.SelectedItem;

                btnOK.Enabled = true;
            }
            else
            {
                this.deviceName = null;
                btnOK.Enabled = false;
            }
        }

        private void LvHIDReadersDoubleClick(object sender, EventArgs e)
        {
            LvHIDReadersSelectedIndexChanged(sender, e);
            if (btnOK.Enabled)
                BtnOKClick(sender, e);
        }

        private void LvRdrSerialSelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvRdrSerial.SelectedItems.Count == 1)
            {
                // Uses the list index into serialPorts; this is valid because both were filled in
                // the same pass of RefreshRdrSerial.
                deviceName = serialPorts[lvRdrSerial.SelectedIndex].PortName;

                btnOK.Enabled = true;
            }
            else
            {
                deviceName = null;
                btnOK.Enabled = false;
            }
        }

        private void LvRdrSerialDoubleClick(object sender, EventArgs e)
        {
            LvRdrSerialSelectedIndexChanged(sender, e);
            if (btnOK.Enabled)
                BtnOKClick(sender, e);
        }

        private void ETelnetReaderTextChanged(object sender, EventArgs e)
        {
            // Saves the address on every change, including while the user is typing, so the next
            // telnet selection restores the latest text.
            AppConfig.WriteSettingString("TelnetAddr", eRdrTelnetAddress.Text);
            // Any non-empty text counts as an address, including text that is only spaces.
            if (eRdrTelnetAddress.Text != "")
            {
                deviceName = eRdrTelnetAddress.Text;
                btnOK.Enabled = true;
            }

			else
			{
				deviceName = null;
				btnOK.Enabled = false;
			}
		}

        protected override void Dispose(bool disposing)
        {
            // components is never assigned in the code shown, so disposal normally reaches only
            // base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes, positions and texts come from the form's resources through ApplyResources. This
        /// method wires all seven radios to rbCheckChanged, each list to its selection and
        /// double-click handlers, and Shown to SelectReaderFormShown. It sets btnOK as the
        /// AcceptButton and btnCancel as the CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectReaderForm));
            this.pTop = new Panel();
            this.lbInstructions = new Label();
            this.pBottom = new Panel();
            this.btnRefresh = new Button();
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.pMain = new Panel();
            this.rbOSDP_Serial = new RadioButton();
            this.rbBluetoothLE = new RadioButton();
            this.rbSpringProx = new RadioButton();
            this.rbRDR_Telnet = new RadioButton();
            this.rbRDR_Serial = new RadioButton();
            this.rbHID = new RadioButton();
            this.rbPCSC = new RadioButton();
            this.pPCSC = new Panel();
            this.lvPCSCReaders = new ListBox();
            this.lbPCSCReaders = new Label();
            this.pHID = new Panel();
            this.lvHIDReaders = new ListBox();
            this.lbHIDReaders = new Label();
            this.pRdrTelnet = new Panel();
            this.eRdrTelnetAddress = new TextBox();
            this.lbRdrTelnetAddress = new Label();
            this.pRdrSerial = new Panel();
            this.lvRdrSerial = new ListBox();
            this.lbRdrSerial = new Label();
            this.pBluetoothLE = new Panel();
            this.lvBluetoothLEDevices = new ListBox();
            this.lbBluetoothLEDevices = new Label();
            this.pTop.SuspendLayout();
            this.pBottom.SuspendLayout();
            this.pMain.SuspendLayout();
            this.pPCSC.SuspendLayout();
            this.pHID.SuspendLayout();
            this.pRdrTelnet.SuspendLayout();
            this.pRdrSerial.SuspendLayout();
            this.pBluetoothLE.SuspendLayout();
            this.SuspendLayout();
            // 
            // pTop
            // 
            this.pTop.BackColor = Color.White;
            this.pTop.Controls.Add(this.lbInstructions);
            resources.ApplyResources(this.pTop, "pTop");
            this.pTop.ForeColor = Color.Black;
            this.pTop.Name = "pTop";
            // 
            // lbInstructions
            // 
            resources.ApplyResources(this.lbInstructions, "lbInstructions");
            this.lbInstructions.Name = "lbInstructions";
            // 
            // pBottom
            // 
            this.pBottom.BackColor = Color.FromArgb(224, 224, 224);
            this.pBottom.Controls.Add(this.btnRefresh);
            this.pBottom.Controls.Add(this.btnCancel);
            this.pBottom.Controls.Add(this.btnOK);
            resources.ApplyResources(this.pBottom, "pBottom");
            this.pBottom.Name = "pBottom";
            // 
            // btnRefresh
            // 
            resources.ApplyResources(this.btnRefresh, "btnRefresh");
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new EventHandler(this.BtnRefreshClick);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.BtnCancelClick);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.BtnOKClick);
            // 
            // pMain
            // 
            this.pMain.BackColor = Color.FromArgb(240, 240, 240);
            this.pMain.Controls.Add(this.rbOSDP_Serial);
            this.pMain.Controls.Add(this.rbBluetoothLE);
            this.pMain.Controls.Add(this.rbSpringProx);
            this.pMain.Controls.Add(this.rbRDR_Telnet);
            this.pMain.Controls.Add(this.rbRDR_Serial);
            this.pMain.Controls.Add(this.rbHID);
            this.pMain.Controls.Add(this.rbPCSC);
            resources.ApplyResources(this.pMain, "pMain");
            this.pMain.Name = "pMain";
            // 
            // rbOSDP_Serial
            // 
            resources.ApplyResources(this.rbOSDP_Serial, "rbOSDP_Serial");
            this.rbOSDP_Serial.Name = "rbOSDP_Serial";
            this.rbOSDP_Serial.TabStop = true;
            this.rbOSDP_Serial.UseVisualStyleBackColor = true;
            this.rbOSDP_Serial.CheckedChanged += new EventHandler(this.rbCheckChanged);
            // 
            // rbBluetoothLE
            // 
            resources.ApplyResources(this.rbBluetoothLE, "rbBluetoothLE");
            this.rbBluetoothLE.Name = "rbBluetoothLE";
            this.rbBluetoothLE.TabStop = true;
            this.rbBluetoothLE.UseVisualStyleBackColor = true;
            this.rbBluetoothLE.CheckedChanged += new EventHandler(this.rbCheckChanged);
            // 
            // rbSpringProx
            // 
            resources.ApplyResources(this.rbSpringProx, "rbSpringProx");
            this.rbSpringProx.Name = "rbSpringProx";
            this.rbSpringProx.TabStop = true;
            this.rbSpringProx.UseVisualStyleBackColor = true;
            this.rbSpringProx.CheckedChanged += new EventHandler(this.rbCheckChanged);
            // 
            // rbRDR_Telnet
            // 
            resources.ApplyResources(this.rbRDR_Telnet, "rbRDR_Telnet");
            this.rbRDR_Telnet.Name = "rbRDR_Telnet";
            this.rbRDR_Telnet.TabStop = true;
            this.rbRDR_Telnet.UseVisualStyleBackColor = true;
            this.rbRDR_Telnet.CheckedChanged += new EventHandler(this.rbCheckChanged);
            // 
            // rbRDR_Serial
            // 
            resources.ApplyResources(this.rbRDR_Serial, "rbRDR_Serial");
            this.rbRDR_Serial.Name = "rbRDR_Serial";
            this.rbRDR_Serial.TabStop = true;
            this.rbRDR_Serial.UseVisualStyleBackColor = true;
            this.rbRDR_Serial.CheckedChanged += new EventHandler(this.rbCheckChanged);
            // 
            // rbHID
            // 
            resources.ApplyResources(this.rbHID, "rbHID");
            this.rbHID.Name = "rbHID";
            this.rbHID.TabStop = true;
            this.rbHID.UseVisualStyleBackColor = true;
            this.rbHID.CheckedChanged += new EventHandler(this.rbCheckChanged);
            // 
            // rbPCSC
            // 
            resources.ApplyResources(this.rbPCSC, "rbPCSC");
            this.rbPCSC.Name = "rbPCSC";
            this.rbPCSC.TabStop = true;
            this.rbPCSC.UseVisualStyleBackColor = true;
            this.rbPCSC.CheckedChanged += new EventHandler(this.rbCheckChanged);
            // 
            // pPCSC
            // 
            this.pPCSC.BackColor = Color.FromArgb(240, 240, 240);
            this.pPCSC.Controls.Add(this.lvPCSCReaders);
            this.pPCSC.Controls.Add(this.lbPCSCReaders);
            resources.ApplyResources(this.pPCSC, "pPCSC");
            this.pPCSC.Name = "pPCSC";
            // 
            // lvPCSCReaders
            // 
            this.lvPCSCReaders.ForeColor = Color.Black;
            this.lvPCSCReaders.FormattingEnabled = true;
            resources.ApplyResources(this.lvPCSCReaders, "lvPCSCReaders");
            this.lvPCSCReaders.Name = "lvPCSCReaders";
            this.lvPCSCReaders.SelectedIndexChanged += new EventHandler(this.LvPCSCReadersSelectedIndexChanged);
            this.lvPCSCReaders.DoubleClick += new EventHandler(this.LvPCSCReadersDoubleClick);
            // 
            // lbPCSCReaders
            // 
            this.lbPCSCReaders.ForeColor = Color.Black;
            resources.ApplyResources(this.lbPCSCReaders, "lbPCSCReaders");
            this.lbPCSCReaders.Name = "lbPCSCReaders";
            // 
            // pHID
            // 
            this.pHID.BackColor = Color.FromArgb(240, 240, 240);
            this.pHID.Controls.Add(this.lvHIDReaders);
            this.pHID.Controls.Add(this.lbHIDReaders);
            resources.ApplyResources(this.pHID, "pHID");
            this.pHID.Name = "pHID";
            // 
            // lvHIDReaders
            // 
            this.lvHIDReaders.ForeColor = Color.Black;
            this.lvHIDReaders.FormattingEnabled = true;
            resources.ApplyResources(this.lvHIDReaders, "lvHIDReaders");
            this.lvHIDReaders.Name = "lvHIDReaders";
            this.lvHIDReaders.SelectedIndexChanged += new EventHandler(this.LvHIDReadersSelectedIndexChanged);
            this.lvHIDReaders.DoubleClick += new EventHandler(this.LvHIDReadersDoubleClick);
            // 
            // lbHIDReaders
            // 
            this.lbHIDReaders.ForeColor = Color.Black;
            resources.ApplyResources(this.lbHIDReaders, "lbHIDReaders");
            this.lbHIDReaders.Name = "lbHIDReaders";
            // 
            // pRdrTelnet
            // 
            this.pRdrTelnet.BackColor = Color.FromArgb(240, 240, 240);
            this.pRdrTelnet.Controls.Add(this.eRdrTelnetAddress);
            this.pRdrTelnet.Controls.Add(this.lbRdrTelnetAddress);
            resources.ApplyResources(this.pRdrTelnet, "pRdrTelnet");
            this.pRdrTelnet.Name = "pRdrTelnet";
            // 
            // eRdrTelnetAddress
            // 
            this.eRdrTelnetAddress.ForeColor = Color.Black;
            resources.ApplyResources(this.eRdrTelnetAddress, "eRdrTelnetAddress");
            this.eRdrTelnetAddress.Name = "eRdrTelnetAddress";
            this.eRdrTelnetAddress.TextChanged += new EventHandler(this.ETelnetReaderTextChanged);
            // 
            // lbRdrTelnetAddress
            // 
            this.lbRdrTelnetAddress.ForeColor = Color.Black;
            resources.ApplyResources(this.lbRdrTelnetAddress, "lbRdrTelnetAddress");
            this.lbRdrTelnetAddress.Name = "lbRdrTelnetAddress";
            // 
            // pRdrSerial
            // 
            this.pRdrSerial.BackColor = Color.FromArgb(240, 240, 240);
            this.pRdrSerial.Controls.Add(this.lvRdrSerial);
            this.pRdrSerial.Controls.Add(this.lbRdrSerial);
            resources.ApplyResources(this.pRdrSerial, "pRdrSerial");
            this.pRdrSerial.Name = "pRdrSerial";
            // 
            // lvRdrSerial
            // 
            this.lvRdrSerial.ForeColor = Color.Black;
            this.lvRdrSerial.FormattingEnabled = true;
            resources.ApplyResources(this.lvRdrSerial, "lvRdrSerial");
            this.lvRdrSerial.Name = "lvRdrSerial";
            this.lvRdrSerial.SelectedIndexChanged += new EventHandler(this.LvRdrSerialSelectedIndexChanged);
            this.lvRdrSerial.DoubleClick += new EventHandler(this.LvRdrSerialDoubleClick);
            // 
            // lbRdrSerial
            // 
            this.lbRdrSerial.ForeColor = Color.Black;
            resources.ApplyResources(this.lbRdrSerial, "lbRdrSerial");
            this.lbRdrSerial.Name = "lbRdrSerial";
            // 
            // pBluetoothLE
            // 
            this.pBluetoothLE.BackColor = Color.FromArgb(240, 240, 240);
            this.pBluetoothLE.Controls.Add(this.lvBluetoothLEDevices);
            this.pBluetoothLE.Controls.Add(this.lbBluetoothLEDevices);
            resources.ApplyResources(this.pBluetoothLE, "pBluetoothLE");
            this.pBluetoothLE.Name = "pBluetoothLE";
            // 
            // lvBluetoothLEDevices
            // 
            this.lvBluetoothLEDevices.ForeColor = Color.Black;
            this.lvBluetoothLEDevices.FormattingEnabled = true;
            resources.ApplyResources(this.lvBluetoothLEDevices, "lvBluetoothLEDevices");
            this.lvBluetoothLEDevices.Name = "lvBluetoothLEDevices";
            this.lvBluetoothLEDevices.SelectedIndexChanged += new EventHandler(this.LvBluetoothLEDevicesSelectedIndexChanged);
            this.lvBluetoothLEDevices.DoubleClick += new EventHandler(this.LvBluetoothLEDevicesDoubleClick);
            // 
            // lbBluetoothLEDevices
            // 
            this.lbBluetoothLEDevices.ForeColor = Color.Black;
            resources.ApplyResources(this.lbBluetoothLEDevices, "lbBluetoothLEDevices");
            this.lbBluetoothLEDevices.Name = "lbBluetoothLEDevices";
            // 
            // SelectReaderForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(240, 240, 240);
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.pBluetoothLE);
            this.Controls.Add(this.pRdrSerial);
            this.Controls.Add(this.pRdrTelnet);
            this.Controls.Add(this.pHID);
            this.Controls.Add(this.pPCSC);
            this.Controls.Add(this.pMain);
            this.Controls.Add(this.pBottom);
            this.Controls.Add(this.pTop);
            this.ForeColor = Color.Black;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectReaderForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new EventHandler(this.SelectReaderFormShown);
            this.pTop.ResumeLayout(false);
            this.pBottom.ResumeLayout(false);
            this.pMain.ResumeLayout(false);
            this.pPCSC.ResumeLayout(false);
            this.pHID.ResumeLayout(false);
            this.pRdrTelnet.ResumeLayout(false);
            this.pRdrTelnet.PerformLayout();
            this.pRdrSerial.ResumeLayout(false);
            this.pBluetoothLE.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
