/*
 * Three interchangeable OSDPComm transports move whole OSDP frames as byte arrays: a serial port,
 * a UDP socket on loopback and an in-memory bus of virtual peripheral devices. A caller opens the
 * transport, sends a command with SendFrame and then collects the reply with ReceiveFrame, which
 * returns null when no usable frame comes back. Bit rate matters only for serial; UDP reports none
 * and the virtual bus just stores it.
 */
namespace VeldaNix.SmartReader.OSDP {

    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Threading;

    using VeldaNix.LibCs;

    public class OSDPCommSerial : OSDPComm {
        private SerialPort port;

        // default Constructor
        public OSDPCommSerial(string SerialDeviceName, int SerialBitrate) {
            // Fixed at 8 data bits, no parity and one stop bit; the port stays closed until Open.
            port = new SerialPort(SerialDeviceName, SerialBitrate, Parity.None, 8, StopBits.One);
        }

        public bool Open() {
            VeldaNix.LibCs.Logger.Trace(
                "Opening comm: "
                + port.PortName + ", baudrate="
                + port.BaudRate.ToString() + ", data="
                + port.DataBits.ToString() + ", stop="
                + port.StopBits.ToString()  + ", parity="
                + port.Parity.ToString()  + ", handshake="
                + port.Handshake.ToString());

            // An open port counts as success, so Open may be called again; open errors are logged
            // and returned as false.
            if (port.IsOpen) return true;
            try { port.Open(); }
            catch (Exception e)
            {
                VeldaNix.LibCs.Logger.Error(e.Message);
                return false;
            }
            return true;
        }

        public bool Close() {
            if (!port.IsOpen) return true;
            try { port.Close(); }
            catch (Exception e)
            {
                VeldaNix.LibCs.Logger.Error(e.Message);
                return false;
            }
            return true;
        }

        public string GetName() {
            return port.PortName;
        }

        public int GetBaudrate() {
            return port.BaudRate;
        }

        public bool SetBaudrate(int SerialBitrate) {
            try
            {
                port.BaudRate = SerialBitrate;
            }catch(Exception e) {
                VeldaNix.LibCs.Logger.Error(e.Message);
                return false;
            }
            return true;
        }

        public byte[] ReceiveFrame(int timeout_ms) {
            var buffer = new byte[1500];
            int length = 0;
            int wanted = 0;

            // ReadTimeout applies to each Read call, so a frame that trickles in can take longer
            // than timeout_ms overall.
            port.ReadTimeout = timeout_ms;
            for(;;) {
                try
                {
                    length += port.Read(buffer, length, buffer.Length - length);
                    if (length >= 8)
                    {
                        // Bytes 2 and 3 hold the whole frame length, low byte first: 0x0C, 0x00
                        // gives 12, so reading stops once 12 bytes are in and bytes 0 to 11 are
                        // returned, dropping any extra bytes read in the same call. A length field
                        // of 0 also ends the loop and yields null.
                        wanted = buffer[2] + (buffer[3] << 8);
                        // A declared length above 1500 can never fit, so the frame is dropped as
                        // null.
                        if (wanted > buffer.Length)
                        {
                            wanted = 0;
                            break;
                        }
                        if (length >= wanted)
                        {
                            break;
                        }
                    }
                }catch(Exception) {
                    /* Port timeout */
                    wanted = 0;
                    // Any read error, not only a timeout, discards the bytes gathered so far.
                    break;
                }
            }
            if (wanted == 0) return null;
            return BinUtils.Copy(buffer, 0, wanted);
        }

        public bool SendFrame(byte[] buffer)
        {
            try {
                port.Write(buffer, 0, buffer.Length);
                // Each successful write is followed by a WAIT_SLOW_BUS sleep before true is
                // returned; a failed write returns false without sleeping.
                Thread.Sleep(OSDP.WAIT_SLOW_BUS);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
    public class OSDPCommUDP : OSDPComm
    {
        System.Net.Sockets.Socket sk = null;
        /// <summary>
        /// Fixed ports: frames are received on local 1029 from any sender and always sent to 1030
        /// on loopback, so the peer must run on this machine with the two ports swapped.
        /// </summary>
        int localPort = 1029;
        int remotePort = 1030;

        public OSDPCommUDP()
        {

        }

        public string GetName()
        {
            return String.Format("UDP {0}<->{1}", localPort, remotePort);
        }

        public bool Open()
        {
            sk = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);
            // ReuseAddress is set before Bind, where it takes effect; a Bind failure is not caught
            // and leaves Open by exception.
            sk.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress, true);
            sk.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Any, localPort));

            return true;
        }

        public bool Close()
        {
            sk.Close();
            sk = null;
            return true;
        }

        public bool SetBaudrate(int baudrate)
        {
            return false;
        }

        public int GetBaudrate()
        {
            return 0;
        }

        public byte[] ReceiveFrame(int timeout_ms)
        {
            var buffer = new byte[1500];
            System.Net.EndPoint remote =
                    new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
            // Waits up to timeout_ms and returns null when nothing arrives; calling before Open
            // throws because sk is null.
            sk.ReceiveTimeout = timeout_ms;
            int length;
            try { length = sk.ReceiveFrom(buffer, ref remote); }
            catch (System.Net.Sockets.SocketException) { return null; }

            return BinUtils.Copy(buffer, 0, length);
        }

        public bool SendFrame(byte[] buffer)
        {
            var length = sk.SendTo(buffer, new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, remotePort));
            // SendTo returns the bytes sent; anything short of the whole frame gives false.
            if (length != buffer.Length) return false;
            return true;
        }


    }
    public class OSDPCommVirtual : OSDPComm
    {
        int baudrate;
        /// <summary>
        /// SendFrame only stores the command here and ReceiveFrame runs it through the addressed
        /// device later; this field is not cleared after use, so a second ReceiveFrame without a
        /// new SendFrame hands the same command over again.
        /// </summary>
        byte[] lastDownlinkBuffer = null;
        Dictionary<byte, OSDPVirtualPeripheralDevice> virtualPeripheralDevices = new Dictionary<byte, OSDPVirtualPeripheralDevice>();

        #region OSDPComm Members

        public string GetName()
        {
            return "OSDPVirtual";
        }

        public bool Open()
        {
            return true;
        }

        public bool Close()
        {
            return true;
        }

        public bool SetBaudrate(int baudrate)
        {
            this.baudrate = baudrate;
            return true;
        }

        public int GetBaudrate()
        {
            return baudrate;
        }

        public byte[] ReceiveFrame(int timeout_ms)
        {
            // timeout_ms is ignored and the reply is built synchronously. Null comes back when
            // nothing was sent, the bytes fail to deserialize, no device is registered under
            // exactly that address byte, or the device gives no reply.
            if (lastDownlinkBuffer != null){
                OSDPFrame f = OSDPFrame.Deserialize(lastDownlinkBuffer);
                if (f != null)
                {
                    if (this.virtualPeripheralDevices.ContainsKey(f.Address))
                    {
                        OSDPVirtualPeripheralDevice pd = virtualPeripheralDevices[f.Address];
                        OSDPFrame reply = pd.Exchange(f);
                        if (reply != null)
                        {
                            byte[] up_buffer = reply.Serialize();
                            return up_buffer;
                        }
                    }
                    else
                    {
                        VeldaNix.LibCs.Logger.Debug("No PD at addres {0:X02}", f.Address);
                    }
                }
                else
                {
                    VeldaNix.LibCs.Logger.Debug("Invalid frame");
                }
            }

            return null;
        }

        public bool SendFrame(byte[] buffer)
        {
            lastDownlinkBuffer = buffer;
            return true;
        }

        #endregion

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the address is already taken, in this
        /// overload and the next; with no device given, a new OSDPVirtualPeripheralDevice is
        /// created for the address.
        /// </summary>
        public void AddVirtualPeripheralDevice(byte address, OSDPVirtualPeripheralDevice device = null)
        {
            if (device == null)
                device = new OSDPVirtualPeripheralDevice(address, null);
            this.virtualPeripheralDevices.Add(address, device);
        }

        public void AddVirtualPeripheralDevice(OSDPVirtualPeripheralDevice device)
        {
            this.virtualPeripheralDevices.Add(device.Address, device);
        }

        public void RemoveVirtualPeripheralDevice(byte address)
        {
            // Removing an address with no device does nothing.
            this.virtualPeripheralDevices.Remove(address);
        }
    }

}
