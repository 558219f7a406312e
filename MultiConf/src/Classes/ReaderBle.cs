/*
 * Drives a reader over Bluetooth Low Energy through a single characteristic: commands are written
 * to it, and replies come back as notifications on the same characteristic. SendCommand frames an
 * opcode and payload into write-sized fragments. The notification callback stores each reply in
 * lastResponse and signals responseEvent, and ResponseOK or ResponseData then read that reply.
 * Connect must succeed first, because it creates bleDevice and turns on notifications, which every
 * command method relies on. Only one command can be pending at a time, since there is a single
 * shared reply slot.
 */
using VeldaNix.Bluetooth;
using VeldaNix.Bluetooth.BLE;
using VeldaNix.LibCs;
using VeldaNix.PCSC;
using System;
using System.Threading;

namespace MultiConf.Classes
{
    public class ReaderBle : Reader
    {
        private Adapter bleAdapter;
        private Device bleDevice;
        private BluetoothAddress deviceAddress;
        /// <summary>
        /// Guards lastResponse, which the notification callback writes on its own thread while
        /// command methods read it; responseEvent wakes a waiting command when a new reply lands.
        /// </summary>
        private object responseLocker = new object();
        private AutoResetEvent responseEvent = new AutoResetEvent(false);
        private byte[] lastResponse;

        public ReaderBle(string deviceAddress)
        {
            bleAdapter = WindowsAdapter.Instance;
            this.deviceAddress = new BluetoothAddress(deviceAddress);
        }

        ~ReaderBle()
        {
            Disconnect();
        }

        private void BleDeviceDisconnectCallback(Device device)
        {
            Logger.Trace("BLE: we've been disconnected");
        }

        private void BleDeviceNotificationCallback(Device device, BluetoothUuid uuid, byte[] value)
        {
            // Only notifications from the command characteristic are treated as replies; anything
            // else is logged and dropped without touching lastResponse.
            if (uuid.Equals(new BluetoothUuid("1254FC72-336E-4BB2-A0A8-71C7D28D73CE")))
            {
                Logger.Trace("BLE: we've got a response");

                lock (responseLocker)
                {
                    lastResponse = value;
                }

                // Set only after the value is stored, so a thread woken in ResponseOK finds the
                // new reply under the lock.
                responseEvent.Set();
            }
            else
            {
                Logger.Trace("BLE: dumy notification");
            }
        }

        public override bool Connect()
        {
            Logger.Trace("BLE: connecting to " + deviceAddress.ToString() + "...");
            bleDevice = bleAdapter.CreateDevice(deviceAddress);

            // The steps must run in this order: the link and callbacks first, then notifications,
            // then the version and wink commands that need both. Any failure returns false without
            // disconnecting.
            if (!bleDevice.Connect(true, BleDeviceDisconnectCallback, BleDeviceNotificationCallback))
            {
                Logger.Trace("BLE: connection failed");
                return false;
            }

            // Replies arrive only as notifications, so without this every later ResponseOK would
            // time out.
            if (!bleDevice.EnableCharacteristicEvents(new BluetoothUuid("1254FC72-336E-4BB2-A0A8-71C7D28D73CE")))
            {
                Logger.Trace("BLE: failed to enable the notifications");
                return false;
            }

            if (!ReadVersion())
            {
                Logger.Trace("BLE: failed to read the device's version");
                return false;
            }

            // The reply from ReadVersion still sits in lastResponse; its bytes after the two-byte
            // header are shown as UTF-8.
            Logger.Trace(String.Format("Version is {0}", ResponseDataString()));

            if  (!Wink())
            {
                Logger.Trace("BLE: failed to wink the device");
                return false;
            }

            Logger.Trace("BLE: connected!");

            return true;
        }

        public override void Disconnect()
        {
            Logger.Trace("(disconnect)");
            // bleDevice is not cleared here, so a later call disconnects the same object again.
            if (bleDevice != null)
            {
                bleDevice.Disconnect();
            }
        }

        /// <summary>
        /// Waits up to 1000 ms for the reply signalled by the callback. A timeout, a reply shorter
        /// than two bytes, or a status byte at index 1 other than 0x00 or 0x3C all give false.
        /// </summary>
        private bool ResponseOK()
        {
            bool result = false;

            if (responseEvent.WaitOne(1000))
            {
                lock (responseLocker)
                {
                    if (lastResponse != null && lastResponse.Length >= 2)
                    {
                        if (lastResponse[1] == 0x00 || lastResponse[1] == 0x3C)
                        {
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Does not wait; it strips the two header bytes from whatever reply is stored. A 7-byte
        /// reply gives 5 bytes, a 2-byte reply gives an empty array, and no reply or a 1-byte reply
        /// gives null.
        /// </summary>
        private byte[] ResponseData()
        {
            byte[] result = null;

            lock (responseLocker)
            {
                if (lastResponse != null && lastResponse.Length >= 2)
                {
                    result = new byte[lastResponse.Length - 2];
                    Array.Copy(lastResponse, 2, result, 0, result.Length);
                }
            }

            return result;
        }

        private string ResponseDataString()
        {
            byte[] data = ResponseData();
            if (data == null)
            {
                return "";
            }
            else
            {
                return System.Text.Encoding.UTF8.GetString(data);
            }
        }

        private bool SendCommand(byte opcode, byte[] payload)
        {
            // Clearing the signal and the stored reply before writing keeps an older notification
            // from being taken as the answer to this command.
            responseEvent.Reset();

            lock (responseLocker)
            {
                lastResponse = null;
            }

            if (payload == null)
            {
                // Without a payload, the frame is a length byte of 1 (counting the opcode)
                // followed by the opcode.
                byte[] bleData = new byte[2];
                bleData[0] = 0x01;
                bleData[1] = opcode;

                if (!bleDevice.WriteCharacteristic(new BluetoothUuid("1254FC72-336E-4BB2-A0A8-71C7D28D73CE"), bleData))
                {
                    Logger.Trace("BLE: SendCommand failed");
                    return false;
                }
            }
            else
            {
                bool flipToggle = false;
                int offset = 0;
                // Splits the payload into frames of at most 20 bytes: the first carries a length
                // byte, the opcode and up to 18 bytes, and each later frame carries a header byte
                // and up to 19. A 40-byte payload goes out as 18, 19 and 3 bytes with headers
                // 0x33, 0xF3 and 0x83. An empty, non-null payload writes nothing and returns true.
                while (offset < payload.Length)
                {
                    int maxFragmentSize = (offset == 0) ? 18 : 19;
                    int currentFragmentSize = payload.Length - offset;

                    bool isLast;

                    if (currentFragmentSize > maxFragmentSize)
                    {
                        currentFragmentSize = maxFragmentSize;
                        isLast = false;
                    }
                    else
                    {
                        isLast = true;
                    }

                    byte[] bleData;

                    if (offset == 0)
                    {
                        bleData = new byte[2 + currentFragmentSize];
                        // The low bits count the bytes after this header, opcode included, so 18
                        // payload bytes give 19.
                        bleData[0] = (byte)(1 /* OpCode */ + currentFragmentSize);
                        bleData[1] = opcode;

                        Array.Copy(payload, 0, bleData, 2, currentFragmentSize);
                    }
                    else
                    {
                        bleData = new byte[1 + currentFragmentSize];
                        bleData[0] = (byte)currentFragmentSize;
                        // 0x80 marks a continuation frame, whose low bits count only the payload
                        // bytes that follow.
                        bleData[0] |= 0x80;

                        Array.Copy(payload, offset, bleData, 1, currentFragmentSize);
                    }

                    if (flipToggle)
                    {
                        // 0x40 alternates from frame to frame, set on the second, fourth and so
                        // on.
                        bleData[0] |= 0x40;
                    }

                    if (!isLast)
                    {
                        // 0x20 tells the device more frames follow; only the last frame lacks it.
                        bleData[0] |= 0x20;
                    }

                    if (!bleDevice.WriteCharacteristic(new BluetoothUuid("1254FC72-336E-4BB2-A0A8-71C7D28D73CE"), bleData))
                    {
                        Logger.Trace("BLE: SendCommand failed @" + offset.ToString());
                        return false;
                    }

                    flipToggle = !flipToggle;
                    offset += currentFragmentSize;
                }
            }

            return true;
        }

        private bool Wink()
        {
            // Sends opcode 0x9F with no payload and succeeds only if a good status arrives within
            // the wait.
            if (!SendCommand(0x9F, null)) /* WINK */
            {
                return false;
            }

            if (!ResponseOK())
            {
                return false;
            }

            return true;
        }

        private bool ReadVersion()
        {
            byte[] payload = new byte[1];
            payload[0] = 0x05; // Response (v2)

            // On success, the version reply is left in lastResponse for Connect to read.
            if (!SendCommand(0x20, payload)) /* GET VERSION */
            {
                return false;
            }

            if (!ResponseOK())
            {
                return false;
            }

            return true;
        }

        /*
        * 
        * Overrides for Register-related UI stuff
        * 
        */

        public override bool HasRegister1()
        {
            return true;
        }

        public override bool HasRegister2()
        {
            return false;
        }

        public override bool HasSamAv()
        {
            return false;
        }

        public override bool WriteRegister1(byte register, byte[] value)
        {
            // The payload is the register number followed by the value bytes, so a 30-byte value
            // makes 31 bytes, sent as frames of 18 and 13.
            byte[] payload = new byte[1 + value.Length];
            payload[0] = register;
            Array.Copy(value, 0, payload, 1, value.Length);

            if (!SendCommand(0x0D, payload)) /* WRITE CONFIG REGISTER */
            {
                return false;
            }

            if (!ResponseOK())
            {
                return false;
            }

            return true;
        }

        public override bool EraseRegister1(byte register)
        {
            // Uses the same opcode as WriteRegister1 but sends only the register number, with no
            // value bytes after it.
            byte[] payload = new byte[1];
            payload[0] = register;

            if (!SendCommand(0x0D, payload)) /* WRITE CONFIG REGISTER */
            {
                return false;
            }

            if (!ResponseOK())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reading registers is not offered here: value is always null and the result is false.
        /// </summary>
        public override bool ReadRegister1(byte register, out byte[] value)
        {
            value = null;
            return false;
        }

        public override bool SupportsSoftReset()
        {
            return true;
        }

        public override bool SoftReset()
        {
            byte[] payload = new byte[2];
            payload[0] = 0xDE;
            payload[1] = 0xAD;

            // Only the write result is returned; no reply is awaited for the reset.
            return SendCommand(0x8E, payload);
        }
    }
}
