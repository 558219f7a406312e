using System;
using Microsoft.Win32.SafeHandles;
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;

namespace VeldaNix.RFIDScanner
{
    public class RFIDScanner
    {
        private DeviceManagement MyDeviceManagement = new DeviceManagement();

        private HID hidObject;
        private SafeFileHandle hidHandle;
        private int ReportSize;

        private string _Company;
        private string _Product;
        private string _Version;
        private string _SerialNumber;

        private long _PinCode = -1;

        private int WaitInGet = 5; /* 0 doesn't work well under XP */
        private int WaitAfterGet = 5;

        private int WaitInSet = 25; /* 0 doesn't work well under XP */
        private int WaitAfterSet = 5;

        private byte Sequence = 0;

        public RFIDScanner()
        {
        }

        public string Company()
        {
            return _Company;
        }

        public string Product()
        {
            return _Product;
        }

        public string Version()
        {
            return _Version;
        }

        public string SerialNumber()
        {
            return _SerialNumber;
        }

        public bool IsLocked()
        {
            // 0xFFFF in the PIN state means the reader is locked.
            if ( _PinCode == 0xFFFF )
                return true;
            return false;   
        }

        public bool IsPinCodeRequired()
        {
            // Any PIN state from 0 to 0xFFFE means a PIN is set; -1 means the state has not been
            // read or no PIN is set.
            if ( _PinCode >= 0 && _PinCode < 0xFFFF)
                return true;
            return false;         
        }

        public bool VerifyPinCode(ushort PinCode)
        {
            // This compares against the PIN value that Handshaking read from the reader; it never
            // asks the device.
            if ( _PinCode >= 0 && _PinCode < 0xFFFF && _PinCode == PinCode)
                return true;
            return false;         
        }

        /*
        * Send a GET request
        * 
        * in action : action (8 bits)
        * in item : item code (8 bits)
        * out data : optional data returned by the GET request, may be null if no data available.
        * 
        * returns true on success
        */
        public bool Get(byte action, byte item, ref byte[] data)
        {
            try
            {
                byte[] rawData = new byte[64];
                data = null;

                /* build command frame */
                rawData[0] = 3;
                rawData[1] = Sequence;
                // Clearing the top bit (the value of ACTION_SET_BEHAVIOUR) marks the frame as a
                // GET; Set ORs the same bit in, so the bit alone tells the reader which direction
                // a frame takes.
                rawData[2] = (byte)(action & ~(ACTION_SET_BEHAVIOUR));
                rawData[3] = item;

                /* chat with scanner */
                byte[] recv_buffer;
                if (!ExchangeFeatureReports(rawData, out recv_buffer, false))
                    return false;
                /* parse and check response */
                if ((recv_buffer[0] < 2) || (recv_buffer[0] > 63))
                {
                    Logger.Trace("Protocol error: invalid length in response to a GET command");
                    return false;
                }
                // The reader echoes the sequence byte of the request; a mismatch means the reply
                // belongs to another exchange, and the sequence is then not advanced, so the next
                // request reuses the same value.
                if (recv_buffer[1] != Sequence)
                {
                    Logger.Trace("Protocol error: invalid sequence in response to a GET command");
                    return false;
                }
                if (recv_buffer[2] != 0x00)
                {
                    Logger.Trace("Protocol error: invalid status (" + recv_buffer[2] + ") in response to a GET command");
                    return false;
                }

                /* read data from response frame */
                if (recv_buffer[0] > 3)
                {
                    // Response layout is length, sequence, status, then payload from byte 4, so
                    // payload length is the length byte minus 3. Example: length 7 gives 4 payload
                    // bytes, recv_buffer[4] to recv_buffer[7]. A length of 2 or 3 yields no
                    // payload and data stays null.
                    data = new byte[recv_buffer[0] - 3];
                    for (int i = 0; i < data.Length; i++)
                        data[i] = (recv_buffer[4 + i]);
                }
                if (data != null)
                    Logger.Trace("Get(" + action + "):" + BinConvert.ToHex(item) + "=" + BinConvert.ToHex(data));
                else
                    Logger.Trace("Get(" + action + "):" + BinConvert.ToHex(item) + "=");

                /* increment sequence */
                if (Sequence < 0xFF)
                    Sequence++;
                else
                    Sequence = 0x00;

                return true;
            }
            catch (Exception e)
            {
                Logger.Trace("Exception in Get: " + e.ToString());
                return false;
            }
        }

        /*
        * Send a SET command
        * 
        * in action : action (8 bits)
        * in item : item code (8 bits)
        * in data : optional data to send with the request, may be null if no data available
        * params bool accept_no_response : success will be returned even in case of no response 
        * 
        */
        public bool Set(byte action, byte item, byte[] data, bool accept_no_response = false)
        {
            try
            {
                byte[] rawData = new byte[64];
                byte[] recv_buffer = null;

                // A frame is 64 bytes: 4 header bytes plus at most 60 data bytes. Longer data is
                // refused before anything is logged or sent.
                if ((data != null) && (data.Length > 60))
                {
                    return false;
                }

                if (data != null)
                    Logger.Trace("Set(" + action + "):" + BinConvert.ToHex(item) + "=" + BinConvert.ToHex(data));
                else
                    Logger.Trace("Set(" + action + "):" + BinConvert.ToHex(item) + "=");

                /* build command frame */
                if (data != null)
                    rawData[0] = (byte)(3 + data.Length);
                else
                    rawData[0] = 3;
                rawData[1] = Sequence;
                rawData[2] = (byte)(action | ACTION_SET_BEHAVIOUR);
                rawData[3] = item;
                if (data != null)
                {
                    for (int i = 0; i < data.Length; i++)
                        rawData[4 + i] = data[i];
                }

                /* chat with scanner */
                if (!ExchangeFeatureReports(rawData, out recv_buffer, true))
                {
                    /* a SET command which sucessfully ends causes the reader to restart, so it sometimes
                    * doesn't respond with a valid frame */
                    Logger.Debug("No response");
                    if (accept_no_response)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                /* parse and check response */
                if ((recv_buffer[0] < 2) || (recv_buffer[0] > 63))
                {
                    Logger.Trace("Protocol error: invalid length in response to a SET command");
                    return false;
                }
                if (recv_buffer[1] != Sequence)
                {
                    Logger.Trace("Protocol error: invalid sequence in response to a SET command");
                    return false;
                }
                if (recv_buffer[2] != 0x00)
                {
                    Logger.Trace("Protocol error: invalid status (" + recv_buffer[2] + ") in response to a SET command");
                    return false;
                }

                /* increment sequence */
                if (Sequence < 0xFF)
                    Sequence++;
                else
                    Sequence = 0x00;

                // Extra pause after a successful SET, on top of WaitAfterSet, before the next
                // command is sent.
                System.Threading.Thread.Sleep(50);
                return true;
            }
            catch (Exception e)
            {
                Logger.Trace("Exception in Set: " + e.ToString());
                return false;
            }
        }


        /// <summary>
        /// Returning false from the delegate presumably lets a handler stop a configuration run;
        /// nothing in this class invokes it.
        /// </summary>
        public delegate bool ConfigProgressDelegate(int register, string message);
        public ConfigProgressDelegate ConfigProgress = null;

        public delegate void HandshakingDoneDelegate(string product, string version, string serno);

        /// <summary>
        /// Returns the number of VeldaNix RFID Scanners connected to the computer
        /// </summary>
        /// <returns>
        /// The number of readers
        /// </returns>
        public static int Count()
        {
            int count = 0;

            Logger.Trace("Enumerating...");

            try
            {
                string[] devices = new string[128];
                Guid hidGuid = Guid.Empty;
                HID.HidD_GetHidGuid(ref hidGuid);

                if (DeviceManagement.FindDeviceFromGuid(hidGuid, ref devices))
                {
                    /* find HID devices */
                    for (int i = 0; ; i++)
                    {
                        if (String.IsNullOrEmpty(devices[i]))
                            break;

                        string devicePath = devices[i];
                        // For paths that contain "\kbd", the last 4 characters are cut off before
                        // the device is opened. The same trimming is done in Connect, so that
                        // Count and Connect enumerate the same devices.
                        if (devicePath.ToLower().Contains("\\kbd"))
                            devicePath = devicePath.Remove(devicePath.Length - 4);

                        // Access mode 0 opens the device for attribute queries only, without read
                        // or write rights, so devices held by other processes can still be probed.
                        SafeFileHandle deviceHandle = Kernel32.CreateFile(
                        devicePath,
                        0,
                        Kernel32.FILE_SHARE_READ | Kernel32.FILE_SHARE_WRITE,
                        IntPtr.Zero,
                        Kernel32.OPEN_EXISTING,
                        0, 0);

                        if (!deviceHandle.IsInvalid)
                        {
                            HID hid = new HID();
                            hid.DeviceAttributes.Size = System.Runtime.InteropServices.Marshal.SizeOf(hid.DeviceAttributes);

                            if (!HID.HidD_GetAttributes(deviceHandle, ref hid.DeviceAttributes))
                            {
                                deviceHandle.Close();
                            }
                            else if (!USB.IsVeldaNixRFIDScanner(hid.DeviceAttributes.VendorID, hid.DeviceAttributes.ProductID))
                            {
                                deviceHandle.Close();
                            }
                            else
                            {
                                deviceHandle.Close();
                                count++;
                            }

                        }
                    }
                }

            }
            catch (Exception e)
            {
                Logger.Trace("Exception in Count: " + e.ToString());
                return 0;
            }

            return count;
        }

        /// <summary>
        /// Connects to the VeldaNix RFID Scanner at the given index
        /// </summary>
        /// <returns>
        /// true if the scanner has been found and connected
        /// </returns>
        public bool Connect(int index = 0)
        {
            Logger.Trace("Connecting...");

            try
            {
                string[] devices = new string[128];
                Guid hidGuid = Guid.Empty;
                int scannerIndex = 0;
                bool found = false;
                HID.HidD_GetHidGuid(ref hidGuid);

                if (DeviceManagement.FindDeviceFromGuid(hidGuid, ref devices))
                {
                    /* find HID devices */
                    for (int i = 0; ; i++)
                    {
                        if (String.IsNullOrEmpty(devices[i]))
                            break;

                        string devicePath = devices[i];
                        if (devicePath.ToLower().Contains("\\kbd"))
                            devicePath = devicePath.Remove(devicePath.Length - 4);

                        SafeFileHandle deviceHandle = Kernel32.CreateFile(
                            devicePath,
                            0,
                            Kernel32.FILE_SHARE_READ | Kernel32.FILE_SHARE_WRITE,
                            IntPtr.Zero,
                            Kernel32.OPEN_EXISTING,
                            0, 0);

                        if (!deviceHandle.IsInvalid)
                        {
                            HID hid = new HID();
                            hid.DeviceAttributes.Size = System.Runtime.InteropServices.Marshal.SizeOf(hid.DeviceAttributes);

                            if (!HID.HidD_GetAttributes(deviceHandle, ref hid.DeviceAttributes))
                            {
                                deviceHandle.Close();
                                continue;
                            }

                            Logger.Trace("Probing HID device " + BinConvert.ToHex(hid.DeviceAttributes.VendorID) + "\\" + BinConvert.ToHex(hid.DeviceAttributes.ProductID));

                            if (!USB.IsVeldaNixRFIDScanner(hid.DeviceAttributes.VendorID, hid.DeviceAttributes.ProductID))
                            {
                                deviceHandle.Close();
                                continue;
                            }

                            Logger.Trace("This is a VeldaNix RFID Scanner");

                            // The index counts only matching scanners, in enumeration order, so
                            // index 0 is the first scanner found, not the first HID device.
                            if (scannerIndex != index)
                            {
                                deviceHandle.Close();
                                scannerIndex++;
                                continue;
                            }

                            Logger.Trace("I'm taking this one");

                            hid.Capabilities = HID.GetDeviceCapabilities(deviceHandle);
                            // ReportSize records the length of the feature report the device
                            // reports for itself.
                            ReportSize = hid.Capabilities.FeatureReportByteLength;

                            // The handle is kept open and is now owned by this instance; every
                            // other probed handle is closed, and so is the one of an earlier Connect.
                            if (hidHandle != null)
                                hidHandle.Close();
                            hidHandle = deviceHandle;
                            hidObject = hid;

                            found = true;
                            break;
                        }
                    }

                }

                // This is false when no scanner exists at the requested index; in that case
                // hidHandle and hidObject keep their previous values.
                return found;

            }
            catch (Exception e)
            {
                Logger.Trace("Exception in Connect: " + e.ToString());
                return false;
            }
        }

        /*
        * Exchange feature reports with the scanner.
        * Note : the protocol layer expects a clean exchange of data (sequence of 65 bytes),
        * so this function sends one feature report and receives one feature report.
        * 
        * in send_buffer : data to send (64 bytes)
        * out recv_buffer : data received (64 bytes, or null on protocol error)
        * in is_set : true if executed in a SET context, false in a GET context (this loads optimal waiting times)
        */
        private bool ExchangeFeatureReports(byte[] send_buffer, out byte[] recv_buffer, bool is_set)
        {
            // The buffer is 65 bytes: byte 0 is the feature report number (zero) and bytes 1 to 64
            // carry the 64-byte protocol frame.
            byte[] report = new byte[65];
            recv_buffer = null;
            try
            {
                /* first byte: feature report number (zero) */
                report[0] = 0;

                /* copy data */
                for (int i = 0; i < 64; i++)
                    report[1 + i] = send_buffer[i];

                Logger.Debug("<<< " + BinConvert.ToHex(report));

                /* send the first feature report */
                if (!hidObject.SendFeatureReport(hidHandle, report))
                {
                    Logger.Trace("Communication failed (send feature report error)\n");
                    return false;
                }

                // The reader needs time between receiving a report and having its answer ready;
                // SET commands get the longer wait. A wait of 0 is unreliable on XP (see WaitInGet
                // and WaitInSet).
                if (is_set)
                    System.Threading.Thread.Sleep(WaitInSet);
                else
                    System.Threading.Thread.Sleep(WaitInGet);

                /* receive first feature report */
                if (!hidObject.GetFeatureReport(hidHandle, ref report))
                {
                    Logger.Trace("Communication failed (get feature report error)\n");
                    return false;
                }

                Logger.Debug(">>> " + BinConvert.ToHex(report));

                /* verify */
                if (report[0] != 0)
                {
                    Logger.Trace("Communication failed (bad number for feature report)\n");
                    return false;
                }

                // GetFeatureReport takes the buffer by ref, so its length is checked here before
                // the 64 frame bytes are copied out from index 1.
                if (report.Length != 65)
                {
                    Logger.Trace("Communication failed (bad length for feature report)\n");
                    return false;
                }

                /* copy data */
                recv_buffer = new byte[64];
                for (int i = 0; i < 64; i++)
                    recv_buffer[i] = report[1 + i];

                if (is_set)
                    System.Threading.Thread.Sleep(WaitAfterSet);
                else
                    System.Threading.Thread.Sleep(WaitAfterGet);

                return true;
            }
            catch (Exception e)
            {
                Logger.Trace("Exception in ExchangeFeatureReports: " + e.ToString());
                return false;
            }
        }

        /*
        * Handshaking with the scanner
        * 
        * 
        * out bool : true on success
        */
        public bool Handshaking()
        {
            byte[] data = null;

            // Would use the GET repeated, in fact it's the easiest ...

            if (!Get(ACTION_GET_CONST_ASCII, GET_CONST_ITEM_VENDOR_NAME, ref data))
                return false;
            _Company = StrUtils.ToStr(data);

            if (!Get(ACTION_GET_CONST_ASCII, GET_CONST_ITEM_PRODUCT_NAME, ref data))
                return false;
            _Product = StrUtils.ToStr(data);

            if (!Get(ACTION_GET_CONST_ASCII, GET_CONST_ITEM_PRODUCT_VERSION, ref data))
                return false;
            string versionText = StrUtils.ToStr(data);
            // The version comes back as four characters, for example "0102", which becomes "01.02"
            // and then "1.02" once the leading zero is dropped. A reply shorter than four
            // characters throws here, since this method catches nothing.
            _Version = versionText.Substring(0, 2) + "." + versionText.Substring(2, 2);
            if (_Version[0] == '0')
                _Version = _Version.Substring(1);

            if (!Get(ACTION_GET_CONST_ASCII, GET_CONST_ITEM_SERIAL_NUMBER, ref data))
                return false;
            _SerialNumber = StrUtils.ToStr(data);

            Logger.Trace("Serno=" + _SerialNumber);

            // Register 111 is read with the same feed action as ReadRegister; its two-byte value
            // holds the PIN state decoded below.
            if (!Get(ACTION_GET_FEED, 111, ref data))
                return false;

            _PinCode = -1;
            if ((data != null) && (data.Length == 2))
            {
                // The PIN state arrives big-endian in two bytes: 0x12 0x34 gives 0x1234. 0xFFFF
                // means locked, 0 to 0xFFFE means a PIN is required, and -1 (no two-byte reply)
                // means neither.
                _PinCode = data[0] * 256 + data[1];
            }

            return true;
        }

        /// <summary>
        /// Turn reader off
        /// </summary>
        /// <returns>
        /// true : Operation success / false : Error
        /// </returns>
        public bool ReaderOff()
        {
            if (!Set(ACTION_SET_BEHAVIOUR, SET_BEHAVIOUR_ITEM_STOP_READER, null))
                return false;

            // Fixed LED pattern written after the reader is stopped: first two LED bytes set to 1,
            // the other two to 0.
            byte[] data = new byte[4];
            data[0] = 1;
            data[1] = 1;
            data[2] = 0;
            data[3] = 0;
            if (!Set(ACTION_SET_LEDS, 0, data))
                return false;
            return true;
        }

        /// <summary>
        /// Turn reader on
        /// </summary>
        /// <returns>
        /// true : Operation success / false : Error
        /// </returns>
        public bool ReaderOn()
        {
            if (!Set(ACTION_SET_BEHAVIOUR, SET_BEHAVIOUR_ITEM_START_READER, null))
                return false;

            // LED data set to null puts the LEDs back into automatic mode, the same as SetLeds().
            if (!Set(ACTION_SET_LEDS, 0, null))
                return false;

            return true;
        }

        /*
        * Read register in reader memory
        * 
        * In register : Register ID numbera
        * Out value : value of register
        * 
        * true : Operation success
        */
        public bool ReadRegister(byte register, out byte[] value)
        {
            value = null;
            byte[] data = null;
            if (!Get(ACTION_GET_FEED, register, ref data))
                return false;
            value = data;
            return true;
        }

        /*
        * Write in register in reader memory
        * 
        * In register : Register ID numbera
        * In data : value of register
        * 
        * true : Operation success
        */
        public bool WriteRegister(byte register, byte[] value)
        {
            if (!Set(ACTION_SET_FEED, register, value))
                return false;
            return true;
        }

        /*
        * Erase register in reader memory
        * 
        * In register : Register ID number
        * 
        * true : Operation success
        */
        public bool EraseRegister(byte register)
        {
            if (!Set(ACTION_SET_FEED, register, null))
                return false;
            return true;
        }

        /*
        * Erase reader config
        * 
        * In full : Full or partial erase
        * 
        * true : Operation success
        */
        public bool EraseConfig(bool full = false)
        {
            if (full)
            {
                byte[] data = new byte[4];
                data[0] = 0xDE;
                data[1] = 0xAD;
                data[2] = 0xDE;
                data[3] = 0xAD;

                // Register 255 with a 4-byte key asks for a full erase; with no data it asks for a
                // partial erase.
                if (!Set(ACTION_SET_FEED, 255, data))
                    return false;
            }
            else
            {
                if (!Set(ACTION_SET_FEED, 255, null))
                    return false;
            }
            return true;
        }

        /*
        * Apply config to reader to take care of the feed regsters modifications
        * 
        * true : Operation success
        */
        public bool ApplyConfig()
        {
            // ApplyConfig may restart the reader, so a missing reply still counts as success.
            if (!Set(ACTION_SET_BEHAVIOUR, SET_BEHAVIOUR_ITEM_APPLY_CONFIG, null, true))
                return false;
            return true;
        }

        /*
        * Force restart to reader
        * 
        * true : Operation success
        */
        public bool Reset()
        {
            return Set(ACTION_SET_BEHAVIOUR, SET_BEHAVIOUR_ITEM_RESET, null, true);
        }

        /*
        * Put the reader in firmware updating mode
        * 
        * true : Operation success
        */
        public bool EnterFlashMode()
        {
            return Set(ACTION_SET_BEHAVIOUR, SET_BEHAVIOUR_ITEM_FLASH, null, true);
        }

        /*
        * Set Leds depending on operating mode
        * 
        * true : Operation success
        */
        public bool SetLeds()
        {
            /* turn on the LED, automatic mode */
            if (!Set(ACTION_SET_LEDS, 0, null))
                return false;
            return true;
        }

        /*
        * Set Leds to specific work
        * 
        * In value : bit0 to bit 3 correspond to Green, Yellow, Red, Blue
        * 
        * true : Operation success
        */
        public bool SetLeds(ushort value)
        {
            byte[] data = new byte[4];

            // Each hex digit of value goes into one byte, lowest digit first. Example: 0x0102
            // gives bytes 2, 0, 1, 0.
            data[0] = (byte)(value % 16);
            value /= 16;
            data[1] = (byte)(value % 16);
            value /= 16;
            data[2] = (byte)(value % 16);
            value /= 16;
            data[3] = (byte)(value % 16);
            value /= 16;

            if (!Set(ACTION_SET_LEDS, 0, data))
                return false;
            return true;
        }

        /*
        * Set Leds to specific word, specific time
        * 
        * In value : bit0 to bit 3 correspond to Green, Yellow, Red, Blue
        * In duration : duration of LEds light
        * 
        * true : Operation success
        */
        public bool SetLeds(ushort value, ushort duration)
        {
            byte[] data = new byte[6];

            data[0] = (byte)(value % 16);
            value /= 16;
            data[1] = (byte)(value % 16);
            value /= 16;
            data[2] = (byte)(value % 16);
            value /= 16;
            data[3] = (byte)(value % 16);
            value /= 16;

            // The duration is sent big-endian. Example: 300 becomes 0x01 0x2C.
            data[4] = (byte)(duration / 256);
            data[5] = (byte)(duration % 256);

            if (!Set(ACTION_SET_LEDS, 0, data))
                return false;
            return true;
        }

        /*
        * Beep
        * 
        * In duration : beep duration
        * 
        * true : Operation success
        */
        public bool SetBuzzer(ushort duration)
        {
            byte[] data = new byte[2];

            // The duration is sent big-endian, as in SetLeds with a duration.
            data[0] = (byte)(duration / 256);
            data[1] = (byte)(duration % 256);

            if (!Set(ACTION_SET_BUZZER, 0, data))
                return false;
            return true;

        }
        #region ID

        public const byte ACTION_GET_PROTOCOL_INFO = 0x01;
        public const byte ACTION_GET_VARIABLE = 0x02;
        public const byte GET_VARIABLE_ITEM_LAST_ERROR = 0x01;
        public const byte ACTION_GET_CONST_ASCII = 0x04;
        public const byte GET_CONST_ITEM_VENDOR_NAME = 0x01;
        public const byte GET_CONST_ITEM_PRODUCT_NAME = 0x02;
        public const byte GET_CONST_ITEM_SERIAL_NUMBER = 0x03;
        public const byte GET_CONST_ITEM_PID_VID = 0x04;
        public const byte GET_CONST_ITEM_PRODUCT_VERSION = 0x05;
        public const byte ACTION_GET_FEED = 0x20;
        public const byte ACTION_SET_BEHAVIOUR = 0x80;
        public const byte SET_BEHAVIOUR_ITEM_STOP_READER = 0x10;
        public const byte SET_BEHAVIOUR_ITEM_START_READER = 0x11;
        public const byte SET_BEHAVIOUR_ITEM_STOP_KEYBOARD = 0x20;
        public const byte SET_BEHAVIOUR_ITEM_START_KEYBOARD = 0x21;
        public const byte SET_BEHAVIOUR_ITEM_APPLY_CONFIG = 0xC0;
        public const byte SET_BEHAVIOUR_ITEM_RESET = 0xD0;
        public const byte SET_BEHAVIOUR_ITEM_FLASH = 0xD1;
        public const byte ACTION_SET_LEDS = 0x88;
        public const byte ACTION_SET_BUZZER = 0x8A;
        public const byte ACTION_SET_FEED = 0xA0;
        public const byte ACTION_SET_MIFARE_KEY_E2 = 0xB0;
        #endregion
    }
}
