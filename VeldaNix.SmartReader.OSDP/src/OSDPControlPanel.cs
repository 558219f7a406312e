using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VeldaNix.LibCs;

namespace VeldaNix.SmartReader.OSDP
{

    /// <summary>
    /// OSDP Control Panel: keeps track of the peripheral devices and of the secure keys,
    /// builds the downlink frames and analyses the uplink frames
    /// </summary>
    public class OSDPControlPanel
    {
        private string commName;
        private OSDPComm commInterface;

        /// <summary>
        /// Very simple internal description of a SecKey
        /// </summary>
        private class SecKey
        {
            public byte[] Value;
            public bool Diversify;

            public SecKey()
            {
            }
        }

        private bool show_frames = true;

        private Dictionary<byte, OSDPPeripheralDevice> peripheralDevices = new Dictionary<byte, OSDPPeripheralDevice>();
        private List<OSDPPeripheralDevice> UserManagedPDs = new List<OSDPPeripheralDevice>();
        private Dictionary<byte, SecKey> secKeys = new Dictionary<byte, SecKey>();

        private void AssertKnowKey(byte Index)
        {
            if (!secKeys.ContainsKey(Index))
                throw new Exception("No known key at this index");
        }

        /// <summary>
        /// Declare a secure key
        /// </summary>
        /// <param name="Index">Index is the reference for this key. Meaning of this value is application-specific.</param>
        /// <param name="Value">Value of the key - MUST be 16 bytes if Diversify == false, 32 bytes otherwise</param>
        /// <param name="Diversify">If true, Value if the master key, which will be diversified for each session. If false, Value is the session key.</param>
        public void SetKey(byte Index, byte[] Value, bool Diversify)
        {
            var key = new SecKey();
            key.Value = Value;
            key.Diversify = Diversify;
            // Reusing an index overwrites the previous key. The array is stored by reference, not
            // copied, so later changes by the caller also change the stored key.
            secKeys[Index] = key;
        }

        /// <summary>
        /// This constructor leaves the comm interface null. Members that send, receive or read the
        /// baudrate cannot be used on such an instance.
        /// </summary>
        internal OSDPControlPanel()
        {
            commName = "Virtual";
            commInterface = null;
        }

        public OSDPControlPanel(OSDPComm commInterface)
        {
            commName = commInterface.GetName();
            this.commInterface = commInterface;
        }

        public OSDPControlPanel(string SerialDeviceName, int SerialBaudrate)
        {
            commName = SerialDeviceName;
            commInterface = new OSDPCommSerial(SerialDeviceName, SerialBaudrate);
        }

        /// <summary>
        /// Returns a diversified version of a key
        /// </summary>
        /// <param name="Index">Index in factory keys loaded at CP initialization</param>
        /// <param name="Diversifier">Can be null if Index is not a master key</param>
        /// <returns>Diversified key</returns>
        public byte[] GetKey(byte Index, byte[] Diversifier = null)
        {
            AssertKnowKey(Index);

            // Keys marked Diversify are never returned by this method. For all other keys,
            // Diversifier is ignored.
            if (secKeys[Index].Diversify)
            {
                throw new Exception("Diversification not implemented");
            }

            return secKeys[Index].Value;
        }

        /// <summary>
        /// Declare a PeripheralDevice to the CP
        /// </summary>
        /// <param name="Address">OSDP address of the device</param>
        /// <param name="ClientId">Optional, ClientId is an application specific parameter</param>
        /// <param name="AssumePresent">Set to false if you don't know if the device is present. Otherwise, set to true.</param>
        public void DeclarePeripheralDevice(byte Address, byte[] ClientId, bool AssumePresent)
        {
            var PD = new OSDPPeripheralDevice(this, Address, ClientId, AssumePresent);

            // Declaring an address that already exists replaces the previous device object and
            // discards its state.
            peripheralDevices[Address] = PD;
        }

        private void AssertKnowDevice(byte Address)
        {
            if (!peripheralDevices.ContainsKey(Address))
                throw new Exception("No known device at this address");
        }

        /// <summary>
        /// This only reports whether the address is declared. Nothing is sent on the line, and any
        /// exception from the check yields false.
        /// </summary>
        public bool IsDevicePresentAt(byte Address)
        {
            try
            {
                AssertKnowDevice(Address);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Both checks run first, so an unknown address or key index throws before the device is
        /// touched.
        /// </summary>
        public void RequestSecureSession(byte Address, byte KeyIndex)
        {
            AssertKnowDevice(Address);
            AssertKnowKey(KeyIndex);

            peripheralDevices[Address].OpenSecureSession(KeyIndex);
        }

        public bool InSecureSession(byte Address)
        {
            AssertKnowDevice(Address);

            return peripheralDevices[Address].InSecureSession();
        }

        /// <summary>
        /// Retrieves the next OSDP downlink frame to be send to a given PD.
        /// The payload data burried into this frame should not be altered, because the
        /// OSDPPeripheralDevice object knows what it has to do.
        /// </summary>
        /// <param name="Address">PD address</param>
        /// <returns>Next OSDP downlink frame that should be send to this PD (or null if no data is currently awaiting for this PD)</returns>
        public OSDPFrame GetNextDownlinkFrame(byte Address)
        {
            AssertKnowDevice(Address);

            return peripheralDevices[Address].GetNextDownlinkFrame();
        }

        /// <summary>
        /// Returns null when nothing is pending for this PD.
        /// </summary>
        public byte[] GetNextDownlinkBuffer(byte Address)
        {
            OSDPFrame f = GetNextDownlinkFrame(Address);
            if (f == null)
                return null;
            else
                return f.Serialize();
        }

        /// <summary>
        /// Handles an OSDP uplink frame retrieved from the OSDP PD
        /// </summary>
        /// <param name="UplinkFrame"></param>
        public void HandleUplinkFrame(OSDPFrame UplinkFrame)
        {
            // Any uplink frame from an unknown address creates a device entry marked present, so
            // the device table can grow from received traffic alone.
            if (!peripheralDevices.ContainsKey(UplinkFrame.Address))
            {
                Logger.Trace("Found new device at address {0:X02}", UplinkFrame.Address);
                DeclarePeripheralDevice(UplinkFrame.Address, null, true);
            }

            peripheralDevices[UplinkFrame.Address].HandleUplinkFrame(UplinkFrame);
        }

        /// <summary>
        /// Handles an OSDP uplink frame retrieved from the OSDP PD (binary version)
        /// </summary>
        /// <param name="buffer"></param>
        public void HandleUplinkBuffer(byte[] buffer)
        {
            OSDPFrame f = OSDPFrame.Deserialize(buffer);
            HandleUplinkFrame(f);
        }

        // ------------------------------------------------------------------
        // Discovery of the devices available
        // ------------------------------------------------------------------
        /// <summary>
        /// Steps with all the addresses (default 0-126),for established a guidance of connected readers in function of there address. 
        /// </summary>
        /// <param name="firstAddr">First adress to check</param>
        /// <param name="lastAddr">Last adress to check</param>
        public void Discovery(byte firstAddr = 0, byte lastAddr = 126)
        {
            // Addresses are polled one at a time, each waiting up to 200 ms. A full 0 to 126 scan
            // with no PD answering therefore takes about 127 × 200 ms, roughly 25 s.
            for (byte addr = firstAddr; addr <= lastAddr; addr++)
            {
                var frame = OSDPFrame.Create(addr, OSDP.Command_Poll);
                // A send failure aborts the whole scan with an exception. Devices found before
                // that point stay declared.
                if (!commInterface.SendFrame(frame.Serialize()))
                    throw new Exception("Failed to send a frame");

                // The 200 ms timeout is applied to every address scanned.
                byte[] data = commInterface.ReceiveFrame(OSDP.REPLY_DELAY);   // must accomodate the slowest PD 
                if (data != null)
                {
                    OSDPFrame response = OSDPFrame.Deserialize(data);
                    // A reply carrying a different address than the one polled is ignored, so only
                    // the polled address can be declared here.
                    if (response.Address == addr)
                    {
                        Logger.Trace("Found a PD on address {0:X02}", addr);
                        DeclarePeripheralDevice(addr, null, true);
                    }
                }
            }
        }

        // ------------------------------------------------------------------
        // Execute one step of one PD
        // ------------------------------------------------------------------
        public void SingleStep(byte address)
        {
            // This performs one request/response exchange. The reply goes through
            // HandleUplinkBuffer so the device object sees it before it builds its next frame.
            var data = GetNextDownlinkBuffer(address);
            if (data == null)
                return;
            Logger.Debug("< " + BinConvert.ToHex(data));

            commInterface.SendFrame(data);

            byte[] response = commInterface.ReceiveFrame(OSDP.REPLY_DELAY);   // must accomodate the slowest PD 
            Logger.Debug("> " + BinConvert.ToHex(response));

            // No reply within the timeout: nothing to hand to the device
            if (response == null)
                return;
            HandleUplinkBuffer(response);
        }

        // --------------------------------------------------------------
        // Send a request for details retrival to the peripheral
        // The peripheral is identified by its adress
        // The request will be taken into account at the next call of GetNextDownlinkFrame()
        // --------------------------------------------------------------
        public void RequestDeviceDetails(byte address)
        {
            AssertKnowDevice(address);

            peripheralDevices[address].RequestDeviceDetails();
        }


        //
        // Queues a command for the device; GetNextDownlinkFrame sends it
        //
        public void SendTo(byte address, byte code, byte[] data = null)
        {
            AssertKnowDevice(address);

            peripheralDevices[address].PrepareSend(code, data);
        }

        /// <summary>
        /// The text is encoded as UTF-8 before sending.
        /// </summary>
        public void SendTo(byte address, byte code, string data)
        {
            SendTo(address, code, Encoding.UTF8.GetBytes(data));
        }

        // --------------------------------------------------------------
        // GetPeripheralDeviceList
        // --------------------------------------------------------------
        public List<OSDPPeripheralDevice> ListPeripheralDevices()
        {
            // Returns a new list, so adding to or removing from it does not change the registered
            // devices. The device objects themselves are shared.
            List<OSDPPeripheralDevice> devices = new List<OSDPPeripheralDevice>();
            foreach (var P in peripheralDevices)
                devices.Add(P.Value);
            return devices;
        }

        // --------------------------------------------------------------
        // GetPeripheralDeviceAt
        // --------------------------------------------------------------
        public OSDPPeripheralDevice GetPeripheralDeviceAt(byte Address)
        {
            if (!peripheralDevices.ContainsKey(Address))
                return null;
            return peripheralDevices[Address];
        }

        // --------------------------------------------------------------
        // RemovePeripheralDevice
        // --------------------------------------------------------------
        public Boolean RemovePeripheralDeviceAt(byte Address)
        {
            if (!peripheralDevices.ContainsKey(Address))
                return false;

            peripheralDevices.Remove(Address);
            return true;
        }

        // --------------------------------------------------------------------------
        // Port functions
        // --------------------------------------------------------------------------
        /// <summary>
        /// Open COM
        /// </summary>
        /// <returns>true if success</returns>
        public bool Open()
        {
            return commInterface.Open();
        }

        public bool Close()
        {
            return commInterface.Close();
        }

        public bool SetBaudrate(int Baudrate)
        {
            return commInterface.SetBaudrate(Baudrate);
        }

        public int GetBaudrate()
        {
            return commInterface.GetBaudrate();
        }

        public string GetPortName()
        {
            return commInterface.GetName();
        }

        /// <summary>
        /// Waiting for incoming frame from peripheral, report the received array
        /// </summary>
        /// <param name="timeout_ms">Wait during timeout_ms for the frame</param>
        /// <returns>the received array or null if no datas received</returns>
        public byte[] ReceiveFrame(int timeout_ms = OSDP.REPLY_DELAY)
        {
            byte[] data = commInterface.ReceiveFrame(timeout_ms);
            // Only non-null frames are logged, and only while show_frames is set.
            if (data != null)
                if (show_frames)
                    LogByteArrayReceived(data, data.Length);
            return data;
        }

        // --------------------------------------------------------------
        // Log an array of hexa
        // --------------------------------------------------------------
        private void LogByteArray(string direction, byte[] data, int len)
        {
            String hex_string = direction;
            for (UInt16 i = 0; i < len; i++)
                hex_string += string.Format("{0:x02}", data[i]);
            Logger.Debug(hex_string);
        }

        private void LogByteArrayEmitted(byte[] data, int len)
        {
            LogByteArray(commName + "<", data, len);
        }

        private void LogByteArrayReceived(byte[] data, int len)
        {
            LogByteArray(commName + ">", data, len);
        }

        // --------------------------------------------------------------
        // Analyse a received array and check if it is correct
        // --------------------------------------------------------------
        /// <summary>
        /// Analyse a received array and check if it is correct
        /// </summary>
        /// <param name="data"></param>
        /// <param name="expected_address"></param>
        /// <returns>Return true if the frame is correct</returns>
        public bool AnalyseReceivedFrame(byte[] data, byte expected_address)
        {
            if (data == null)
            {
                Logger.Debug("No data !");
                return false;               // data incorrect
            }

            // Eight bytes is the smallest possible reply: a 5-byte header, 1 reply code byte and 2
            // CRC bytes.
            if (data.Length < 8)
            {
                Logger.Debug("Incorrect len !");
                return false;               // data incorrect
            }

            if (data[0] != OSDP.OsdpSom)
            {
                Logger.Debug("First byte is not 'Start of Message'");
                return false;      // Préambule incorrect
            }

            byte address = data[1];       // D8 = 1 when answer from PD, must be masqued
            address &= OSDP.AddressMask;
            if (address != expected_address)
            {
                Logger.Debug("Address received is not the expected address");
                return false;             // mauvaise adresse
            }

            // The length is little endian and must equal the whole received buffer, including SOM
            // and CRC. For example, 0x0A 0x00 means exactly 10 bytes.
            UInt16 len = data[2];
            len += (UInt16)(data[3] << 8);                    // Poids fort avant

            if (len != data.Length)
            {
                Logger.Debug("Declared len is not received len !");
                return false;               // taille incorrecte
            }

            // Here a frame from an undeclared address is rejected, whereas HandleUplinkFrame
            // declares such an address automatically.
            OSDPPeripheralDevice TargetPD = GetPeripheralDeviceAt(address);
            if (TargetPD == null)
            {
                Logger.Debug("No known device at this address");
                return false;
            }


            // contrôle de la séquence
            // check the peripheral sent an acknowledge
            if (data[4] != (byte)(OSDP.CKSUM_CRC_MASK | TargetPD.Sequence))
            {
                Logger.Debug("CTRL byte is incorrect");
                return false;
            }

            // This strips the 5-byte header (SOM, address, two length bytes, control) and the
            // 2-byte CRC, so the payload starts with the reply code. A minimal 8-byte frame leaves
            // a 1-byte payload.
            byte[] datas = new byte[data.Length - 5 - 2];
            Array.ConstrainedCopy(data, 5, datas, 0, datas.Length);

            return AnalyseReply(datas, TargetPD);
        }

        /// <summary>
        /// Send a poll command to specific address
        /// </summary>
        /// <param name="address">Address of peripheral</param>
        /// <returns>true if polled successfull</returns>
        private bool SendPoll(byte address)
        {
            var frame = OSDPFrame.Create(address, 0x00, OSDP.Command_Poll);
            Logger.Debug(frame.ToString());
            byte[] datas = new byte[1];
            datas[0] = OSDP.Command_Poll;

            // A registered device supplies its own Sequence and records last_command. An
            // unregistered address is polled with sequence 0.
            OSDPPeripheralDevice device = GetPeripheralDeviceAt(address);
            if (device != null)
            {
                return SendCommand(device, datas);
            }
            else
            {
                return SendCommand(address, 0x00, datas);
            }
        }

        /// <summary>
        /// Send a ID request to registered device or a pseudo device
        /// </summary>
        /// <param name="addr"></param>
        /// <returns>true if request sent successfull</returns>
        public bool SendId(byte addr)
        {
            byte[] datas = new byte[1];
            datas[0] = OSDP.Command_ID;
            return SendCommand(GetPeripheralDeviceAt(addr) ?? new OSDPPeripheralDevice(this, addr, null), datas);
        }

        /// <summary>
        /// Send a manufacturer-specific ResetDevice command to a device
        /// </summary>
        /// <param name="addr"></param>
        /// <returns>true if command sent successfull</returns>
        public bool ResetDevice(byte addr)
        {
            Logger.Debug("Reset device");

            // Manufacturer-specific payload layout: the command code, the OUI bytes, then the
            // sub-command. Write commands append their arguments after the sub-command.
            var datas = new List<byte>();
            datas.Add(OSDP.Command_MfgRep);
            datas.AddRange(OSDP.OUI);
            datas.Add((byte)MfgRepCmds.OSDP_MFGREP_CMD_RESET);

            return SendCommand(GetPeripheralDeviceAt(addr) ?? new OSDPPeripheralDevice(this, addr, null), datas.ToArray());
        }

        /// <summary>
        /// Send a manufacturer-specific Clear registers command to a device
        /// </summary>
        /// <param name="addr"></param>
        /// <returns></returns>
        public bool ClearAllRegisters(byte addr)
        {
            Logger.Debug("Clear all Registers");

            var datas = new List<byte>();
            datas.Add(OSDP.Command_MfgRep);
            datas.AddRange(OSDP.OUI);
            datas.Add((byte)MfgRepCmds.OSDP_MFGREP_CMD_CLEAR_REGISTERS);

            return SendCommand(GetPeripheralDeviceAt(addr) ?? new OSDPPeripheralDevice(this, addr, null), datas.ToArray());
        }

        /// <summary>
        /// Write a register to a device using a manufacturer-specific command
        /// </summary>
        /// <param name="addr">OSDP address</param>
        /// <param name="data">the packet's content defined in OSDP</param>
        /// <returns>true if command succeed</returns>
		public bool WriteRegister(byte addr, byte registerAddr, byte[] data)
        {
            Logger.Debug("Write Register");

            var datas = new List<byte>();
            datas.Add(OSDP.Command_MfgRep);
            datas.AddRange(OSDP.OUI);
            datas.Add((byte)MfgRepCmds.OSDP_MFGREP_CMD_WRITE_REGISTER);
            datas.Add(registerAddr);
            // data must not be null here, since List.AddRange throws ArgumentNullException on
            // null.
            datas.AddRange(data);

            return SendCommand(GetPeripheralDeviceAt(addr) ?? new OSDPPeripheralDevice(this, addr, null), datas.ToArray());
        }

        /// <summary>
        /// Write sensible datas
        /// </summary>
        /// <param name="addr">OSDP address</param>
        /// <param name="data">the packet's content defined in OSDP</param>
        /// <returns>true if command succeed</returns>
        public bool WriteSecureElementEntry(byte addr, byte entryAddr, byte[] data)
        {
            Logger.Debug("Write secure element entry");

            var datas = new List<byte>();
            datas.Add(OSDP.Command_MfgRep);
            datas.AddRange(OSDP.OUI);
            datas.Add((byte)MfgRepCmds.OSDP_MFGREP_CMD_WRITE_SECURE_SECRET);
            datas.Add(entryAddr);
            // A null data array sends only the entry address after the sub-command.
            if (data != null)
                datas.AddRange(data);

            return SendCommand(GetPeripheralDeviceAt(addr) ?? new OSDPPeripheralDevice(this, addr, null), datas.ToArray());
        }


        // --------------------------------------------------------------
        // Send a command to an address with a Sequence
        // --------------------------------------------------------------
        
        private bool SendCommand(byte address, byte sequence, byte[] command)
        {
            if (command == null)
                return false;

            byte[] datas = new byte[7 + command.Length];
            UInt16 len = 0;
            datas[len++] = OSDP.OsdpSom;				            // message delimiter
            datas[len++] = address;				                    // PD address
            // The total length counts SOM, address, the two length bytes, the control byte and the
            // two CRC bytes, which is 7 plus the command. A one-byte poll therefore gives an
            // 8-byte frame whose length field is 0x08 0x00.
            UInt16 total_len = (UInt16)(7 + command.Length);	        // Total len
            datas[len++] = (byte)(total_len & 0xFF);                // LSB
            datas[len++] = (byte)((total_len >> 8) & 0xFF);			// MSB
            // The control byte sets 0x04 (the CRC flag) and keeps only the two low bits of the
            // sequence, so the sequence field is always 0 to 3. For example, sequence 5 is sent as
            // 0x05, the same as sequence 1. AnalyseReceivedFrame expects the reply to carry this
            // same 0x04 | Sequence form.
            datas[len++] = (byte)(OSDP.CKSUM_CRC_MASK | (sequence&OSDP.SQN_MASK));  // Control byte, CRC/Checksum and No use of SecureControlBlock
            Array.ConstrainedCopy(command, 0, datas, len, command.Length);		// Command in length of command
            len += (UInt16)(command.Length);
            // The CRC covers every byte from SOM up to the last command byte and is appended LSB
            // first. The buffer was sized so that len ends exactly at datas.Length, and SendFrame
            // sends the whole array.
            UInt16 checksum = CRC16.Calc(datas, len);		        // CRC16 starting with SOM to before crc byte
            datas[len++] = (byte)(checksum & 0xFF);                 // CRC LSB
            datas[len++] = (byte)((checksum >> 8) & 0xFF);              // CRC MSB
            if (show_frames)
                LogByteArrayEmitted(datas, len);

            return commInterface.SendFrame(datas);
        }

        private bool SendCommand(OSDPPeripheralDevice device, byte[] command)
        {
            if (command == null)
                return false;
            // last_command is recorded before sending, so it holds the payload even when the send
            // fails.
            device.last_command = command;
            return SendCommand(device.GetAddress(), device.Sequence, command);
        }


        // --------------------------------------------------------------------------
        // Analyse a decoded capability and printf it
        // --------------------------------------------------------------------------
        /// <summary>
        /// Reads and prints a received capability of a PD
        /// </summary>
        /// <param name="function">1 octet</param>
        /// <param name="compliance">1 octet</param>
        /// <param name="number">1 octet</param>
        private void AnalyseCapability(byte function, byte compliance, byte number, OSDPPeripheralDevice device)
        {
            switch (function)
            {
                case OSDP.Capability_ContactStatus:
                    break;
                case OSDP.Capability_OutputControl:
                    break;
                case OSDP.Capability_CardDataFormat:
                    if (compliance == 1)
                        Logger.Debug("PD sends card data to the CP as array of bits, not exceeding 1024 bits");
                    else if (compliance == 2)
                        Logger.Debug("PD sends card data to the CP as array of BCD characters, not exceedint 256 characters");
                    else if (compliance == 3)
                        Logger.Debug("PD sends card data to the CP as array of bits, or as an array of BCD characters");
                    break;
                case OSDP.Capability_ReaderLedControl:
                    if (compliance == 1)
                        Logger.Debug("LED: PD supports on/off control only (" + number + " LED(s) per reader)");
                    else if (compliance == 2)
                        Logger.Debug("LED: PD supports on/off control + timed commands (" + number + " LED(s) per reader)");
                    else if (compliance == 3)
                        Logger.Debug("LED: PD supports on/off control + timed commands + bi-color LEDs (" + number + " LED(s) per reader)");
                    else if (compliance == 4)
                        Logger.Debug("LED: PD supports on/off control + timed commands + tri-color LEDs (" + number + " LED(s) per reader)");
                    break;
                case OSDP.Capability_ReaderBuzzerControl:
                    if (compliance == 1)
                        Logger.Debug("Buzzer: PD supports on/off control only (" + number + " buzzer(s) per reader)");
                    else if (compliance == 2)
                        Logger.Debug("Buzzer: PD supports on/off control + timed commands (" + number + " buzzer(s) per reader)");
                    break;
                case OSDP.Capability_ReaderTextOutput:
                    break;
                case OSDP.Capability_TimeKeeping:
                    break;
                case OSDP.Capability_CheckCharSupport:
                    break;
                case OSDP.Capability_CommSecurity:
                    break;
                case OSDP.Capability_RecvBufferSize:
                    break;
                case OSDP.Capability_LargestCombinedMsgSize:
                    break;
                case OSDP.Capability_SmartCardSupport:
                    break;
                case OSDP.Capability_Readers:
                    break;
                case OSDP.Capability_Biometrics:
                    break;
                default:
                    Logger.Debug(commName + ":Addr." + device.GetAddress() + ": Incorrect function received (" + function + "-" + compliance + "-" + number + ")");
                    break;
            }
        }

        public uint getVersionfromPDID(byte[] pdid_payload)
        {
            // The version is read as three decimal digits from bytes 9, 10 and 11. For example, 1,
            // 2, 3 gives 123. Any payload that is not exactly 12 bytes gives 0.
            if (pdid_payload.Length == 12)
            {
                return pdid_payload[9] * 100u + pdid_payload[10] * 10u + pdid_payload[11];
            }
            return 0;
        }

        // --------------------------------------------------------------------------
        // Analyse a received uint8_t decoded frame
        // --------------------------------------------------------------------------
        /// <summary>
        /// Analyse if frame is correct and prints the payload if success
        /// </summary>
        /// <param name="data"></param>
        /// <param name="device"></param>
        /// <returns>true if analysis is complete</returns>
        public bool AnalyseReply(byte[] data, OSDPPeripheralDevice device)
        {
            string content = "";

            if (data == null || data.Length < 1)
                return false;

            byte rcv_code = data[0];
            switch (rcv_code)
            {
                case OSDP.Reply_ACK:                                    // [40]
                    return true;

                case OSDP.Reply_NAK:
                    {
                        // A NAK without an error code byte returns false without logging. An
                        // unrecognised error code is logged with an empty reason.
                        if (data.Length < 2)
                            return false;
                        byte errorCode = data[1];
                        string error = "";
                        switch (errorCode)
                        {
                            case OSDP.NAK_GeneralError:
                                error = "Message check character(s) error (bad cksum/crc)";
                                break;
                            case OSDP.NAK_CmdLenError:
                                error = "Command length error";
                                break;
                            case OSDP.NAK_UnknownCmd:
                                error = "Unknown command code - Command not implemented by PD";
                                break;
                            case OSDP.NAK_UnexpectedSeqNum:
                                error = "Unexpected sequence number detected in the header";
                                // After this NAK the sequence number restarts at 0, so the next
                                // command sent to this device starts the numbering again.
                                device.Sequence = 0;
                                break;
                            case OSDP.NAK_UnknownSecBlkType:
                                error = "This PD does not support the security block that was received";
                                break;
                            case OSDP.NAK_DecryptError:
                                error = "Communication security conditions not met";
                                break;
                            case OSDP.NAK_BioTypeNotSupported:
                                error = "BIO_TYPE not supported";
                                break;
                            case OSDP.NAK_BioFormatNotSupported:
                                error = "BIO_FORMAT not supported";
                                break;
                            case OSDP.NAK_RecordReject:
                                error = "Unable to process command record";
                                break;
                        }

                        Logger.Debug(commName + ":Addr." + device.GetAddress() + ": NACK received with reason '" + error + "'");
                    }
                    return false;

                case OSDP.Reply_Report_Id:                              // [45]
                    // Only an exact 13-byte payload (the code plus 12 bytes) is decoded. Any other
                    // length is skipped silently and still returns true.
                    if (data.Length == 13)
                    {
                        string VendorCode = data[1].ToString("X02") + data[2].ToString("X02") + data[3].ToString("X02");
                        string Model = data[4].ToString("X02");
                        string Version = data[5].ToString("X02");

                        // The serial number is little endian in bytes 6 to 9. For example, 0x78
                        // 0x56 0x34 0x12 gives 0x12345678.
                        UInt32 SerialNo = data[9];
                        SerialNo *= 256;
                        SerialNo += data[8];
                        SerialNo *= 256;
                        SerialNo += data[7];
                        SerialNo *= 256;
                        SerialNo += data[6];
                        string Firmware = "v" + data[10] + "." + data[11] + data[12];

                        Logger.Trace(commName + ":Addr." + device.GetAddress() + ": ID received - VendorCode=" + VendorCode + ", Model=" + Model + ", Version=" + Version + ", SerialNo=" + SerialNo.ToString("X08") + ", Firmware=" + Firmware);
                    }
                    break;

                case OSDP.Reply_Report_Cap:                             // [46]
                    UInt16 index = 1;
                    Logger.Debug(commName + ":Addr." + device.GetAddress() + ": Capabilities received !");
                    // Each capability is a triple, so the loop needs index + 2 inside the array,
                    // and one or two leftover bytes are ignored. For a 7-byte payload, the triples
                    // start at index 1 and index 4, and the loop stops at index 7.
                    while (index < (data.Length - 2))             // each capability is made of function/compliance/number
                    {
                        AnalyseCapability(data[index], data[index + 1], data[index + 2], device);
                        index += 3;
                    }
                    break;

                case OSDP.Reply_Report_TamperStatus:
                    if (data.Length < 2)
                        return false;
                    content = "";
                    if (data[1] == 0)
                    {
                        content = "Normal";
                    }
                    else if (data[1] == 1)
                    {
                        content = "Not connected";
                    }
                    else if (data[1] == 2)
                    {
                        content = "Tamper";
                    }
                    else
                    {
                        content = "Incorrect value";
                    }
                    Logger.Debug(commName + ":Addr." + device.GetAddress() + ": Readers tamper status received ! Status=" + content);
                    break;

                case OSDP.Reply_Report_LocalStatus:
                    if (data.Length < 3)
                        return false;
                    content = "";
                    if (data[1] == 0)
                    {
                        content = "Tamper OK";
                    }
                    else if (data[1] == 1)
                    {
                        content = "Tamper NOT OK";
                    }

                    if (data[2] == 0)
                    {
                        content = "Power Supply Ok";
                    }
                    else if (data[2] == 1)
                    {
                        content = "Power Supply not Ok";
                    }

                    Logger.Debug(commName + ":Addr." + device.GetAddress() + ": Readers tamper status received ! Status=" + content);
                    break;

                case OSDP.BUSY:
                    break;

                case OSDP.Reply_Raw:                                    //[0x50]
                    UInt16 length;

                    if (data.Length < 5)
                        return false;
                    // The bit count is little endian in bytes 3 and 4 and is turned into whole
                    // bytes by dividing by 8. For example, 0x1A 0x00 is 26 bits, so 3 bytes are
                    // logged.
                    length = data[4];
                    length *= 256;
                    length += data[3];
                    UInt16 len = (UInt16)(length / 8);
                    // If the declared length runs past the received data, nothing is logged, but
                    // the reply still counts as handled.
                    if ((5 + len) <= data.Length)
                    {
                        byte[] cardset = new byte[len];
                        Array.ConstrainedCopy(data, 5, cardset, 0, len);
                        content = "";
                        for (int i = 0; i < len; i++)
                            content += cardset[i].ToString("X02");
                        Logger.Debug("Badge Read: " + content);
                    }
                    break;

                case OSDP.COM:                                          // communication configuration report
                    if (data.Length < 6)
                        return false;
                    // This report is only logged. Neither the device table nor the local port is
                    // updated from it.
                    byte newAddr = data[1];
                    if (newAddr == device.GetAddress())
                    {
                        Logger.Debug("Address unchanged: " + newAddr.ToString("x"));
                    }
                    else
                    {
                        Logger.Debug("New address : " + newAddr.ToString("x"));
                    }
                    // The baudrate is little endian in bytes 2 to 5. For example, 0x80 0x25 0x00
                    // 0x00 gives 9600.
                    int newBaudrate = 0;
                    newBaudrate += data[2];
                    newBaudrate += data[3] << 8;
                    newBaudrate += data[4] << 16;
                    newBaudrate += data[5] << 24;
                    if (newBaudrate == commInterface.GetBaudrate())
                    {
                        Logger.Debug("Baudrate unchanged: " + newBaudrate);
                    }
                    else
                    {
                        Logger.Debug("New baudrate : " + newBaudrate);
                    }
                    break;

                case OSDP.Reply_ASCII:                                  // [0x51]
                    if (data.Length < 4)
                        return false;
                    // The text length is a single byte at index 3 and the text starts at index 4.
                    // It is decoded with the system's default code page.
                    length = data[3];
                    if ((4 + length) <= data.Length)
                    {
                        byte[] str = new byte[length];

                        Array.ConstrainedCopy(data, 4, str, 0, length);
                        content = Encoding.Default.GetString(str);

                        Logger.Debug("Badge Read: " + content);
                    }
                    break;

                case OSDP.Reply_MfgRep:
                    Logger.Debug("MFGREP reply");
                    break;

                // Unknown reply codes return true, so callers treat them as handled.
                default:
                    Logger.Debug(commName + ":Addr." + device.GetAddress() + ": Unknwown reply received (" + rcv_code.ToString("X02") + ")");
                    return true;
            }
            return true;
        }

        // --------------------------------------------------------------
        // Requests and reply OSDP
        // 
        // --------------------------------------------------------------

        // --------------------------------------------------------------
        // Send LEDs inputs (Rval, Gval)
        // --------------------------------------------------------------
        public void SendLeds(bool red, bool green, OSDPPeripheralDevice device)
        {
            Logger.Debug("Set LEDs");

            // 29 bytes is 1 command code plus two 14-byte LED records, one for LED 0 and one for
            // LED 1.
            byte[] cmd = new byte[29];
            byte len = 0;
            cmd[len++] = OSDP.Command_LED;       // Code

            /* RED LED */
            cmd[len++] = 0x00;          // LED0: Reader number
            cmd[len++] = 0x00;          // LED0: LED number
            cmd[len++] = 0x01;          // LED0: Temporary Control Code
            cmd[len++] = 0x00;          // LED0: Temporary OnTime
            cmd[len++] = 0x00;          // LED0: Temporary OffTime
            cmd[len++] = 0x00;          // LED0: Temporary OnColor
            cmd[len++] = 0x00;          // LED0: Temporary OffColor
            cmd[len++] = 0x00;          // LED0: TempTimeLSB
            cmd[len++] = 0x00;          // LED0: TempTimeMSB
            cmd[len++] = 0x01;          // LED0: Permanent Control Code
            cmd[len++] = 0x01;          // LED0: Permanent OnTime
            cmd[len++] = 0x00;          // LED0: Permanent OffTime
            // Passing false writes color 0 for this LED.
            cmd[len++] = (byte)(red ? 0x01 : 0x00);          // LED0: Permanent OnColor
            cmd[len++] = 0x00;          // LED0: Permanent OffColor

            /* GREEN LED */
            cmd[len++] = 0x00;          // LED1: Reader number
            cmd[len++] = 0x01;          // LED1: LED number
            cmd[len++] = 0x01;          // LED1: Temporary Control Code
            cmd[len++] = 0x00;          // LED1: Temporary OnTime
            cmd[len++] = 0x00;          // LED1: Temporary OffTime
            cmd[len++] = 0x00;          // LED1: Temporary OnColor
            cmd[len++] = 0x00;          // LED1: Temporary OffColor
            cmd[len++] = 0x00;          // LED1: TempTimeLSB
            cmd[len++] = 0x00;          // LED1: TempTimeMSB
            cmd[len++] = 0x01;          // LED1: Permanent Control Code
            cmd[len++] = 0x01;          // LED1: Permanent OnTime
            cmd[len++] = 0x00;          // LED1: Permanent OffTime
            cmd[len++] = (byte)(green ? 0x02 : 0x00);          // LED1: Permanent OnColor
            cmd[len++] = 0x00;          // LED1: Permanent OffColor

            SendCommand(device, cmd);
        }

        // --------------------------------------------------------------
        // Send Buzzer inputs (t)
        // --------------------------------------------------------------
        public void SendBuzzer(byte t, OSDPPeripheralDevice device)
        {
            Logger.Debug("Set buzzer");

            // The buffer holds 6 bytes: the command code followed by five buzzer fields.
            byte[] cmd = new byte[6];
            byte len = 0;
            cmd[len++] = OSDP.Command_BUZ;       // Code
            cmd[len++] = 0x00;          // Reader Number
            cmd[len++] = 0x02;          // Define STOP-TONE-TONE-STOP
            cmd[len++] = t;             // 0x02 = few tones
            cmd[len++] = 0x00;          // on time 0
            cmd[len++] = 0x01;          // off time 1

            SendCommand(device, cmd);
        }

        /// <summary>
        /// The caller's tone, on time, off time and repetition values are written as given, with no
        /// range checks.
        /// </summary>
        public void SendBuzzer(byte tone, byte onTime, byte offTime, byte repetitions, OSDPPeripheralDevice device)
        {
            Logger.Debug("Set buzzer advanced");

            byte[] cmd = new byte[6];
            byte len = 0;
            cmd[len++] = OSDP.Command_BUZ;       // Code
            cmd[len++] = 0x00;          // Reader Number
            cmd[len++] = tone;          // Define STOP-TONE-TONE-STOP
            cmd[len++] = onTime;
            cmd[len++] = offTime;
            cmd[len++] = repetitions;

            SendCommand(device, cmd);
        }

        // --------------------------------------------------------------
        // Send new communication values
        // --------------------------------------------------------------
        public void SendNewBaudrate(int newBaudrate, OSDPPeripheralDevice device)
        {
            Logger.Debug("Set baudrate");

            byte[] cmd = new byte[6];
            byte len = 0;
            cmd[len++] = OSDP.Command_Config;
            // The current address is sent back unchanged, so only the speed changes. The local
            // port speed is not changed here; SetBaudrate does that.
            cmd[len++] = device.GetAddress();
            // A worked example: 9600 is sent as 0x80 0x25 0x00 0x00.
            cmd[len++] = (byte)(newBaudrate & 0xFF);            // Little Endian
            cmd[len++] = (byte)((newBaudrate >> 8) & 0xFF);
            cmd[len++] = (byte)((newBaudrate >> 16) & 0xFF);
            cmd[len++] = (byte)((newBaudrate >> 24) & 0xFF);

            SendCommand(device, cmd);
        }

        public void SendNewAddress(byte newAddr, OSDPPeripheralDevice device)
        {
            Logger.Debug("Set Addr");

            byte[] cmd = new byte[6];
            byte len = 0;
            cmd[len++] = OSDP.Command_Config;
            cmd[len++] = newAddr;
            // The new address is sent together with the port's current baudrate so the speed stays
            // the same. The device stays registered under its old address in this panel.
            int baudrate = commInterface.GetBaudrate();
            cmd[len++] = (byte)(baudrate & 0xFF);            // Little Endian
            cmd[len++] = (byte)((baudrate >> 8) & 0xFF);
            cmd[len++] = (byte)((baudrate >> 16) & 0xFF);
            cmd[len++] = (byte)((baudrate >> 24) & 0xFF);


            SendCommand(device, cmd);
        }

        public void SendRawData(byte[] datas, OSDPPeripheralDevice device)
        {
            Logger.Debug("Send Raw data");

            // The array is sent as the whole payload, so it must start with the command code.
            SendCommand(device, datas);
        }


        /// <summary>
        /// Poll a specific address and return the veracity of paquet transmited
        /// </summary>
        /// <param name="address">Address of peripheral desired</param>
        /// <param name="frame">The OSDP frame Received</param>
        /// <returns>true if sent and receive successfull</returns>
		public bool Poll(byte address, out OSDPFrame frame)
        {
            frame = null;
            if (!SendPoll(address))
                return false;

            // Any received buffer counts as success. AnalyseReceivedFrame is where the address,
            // length and sequence are checked.
            byte[] answer = ReceiveFrame();

            if (answer != null)
            {
                frame = OSDPFrame.Deserialize(answer);
                return (true);
            }

            return false;
        }
    }

}
