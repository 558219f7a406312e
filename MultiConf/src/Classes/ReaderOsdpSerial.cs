/*
 * Talks OSDP over a serial port as the control panel for one peripheral device at address 0x7F.
 * Connect searches for a working baud rate, requiring at each rate a single exchange that ends in
 * an ACK and an ID request that yields a version, and then clears every register on the device.
 * Commands go out through OSDPControlPanel; their replies are read by RecvResponse, passed to
 * AnalyseReceivedFrame, and accepted only when they parse as an ACK. isConfigEmpty records that
 * the device was just wiped, so single-register erases are skipped until something is written.
 */
using System;
using System.Windows.Forms;
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows.Forms;
using VeldaNix.PCSC;
using VeldaNix.SmartReader.OSDP;

namespace MultiConf.Classes
{
    class ReaderOsdpSerial:Reader
    {
        public string ReaderInfo;
        private OSDPControlPanel controlPanel;
        private byte peripheralDeviceAddr = 0x7F;
        /// <summary>
        /// Receive timeout in milliseconds for each reply read by RecvResponse.
        /// </summary>
        private int timeOut = 200;
        private bool isConfigEmpty;

        //
        // Constructor
        //

        public ReaderOsdpSerial(string comm_port)
        {
            readerPort = comm_port;
            controlPanel = new OSDPControlPanel(comm_port, 38400);
            // Only this one peripheral address is declared, and every command below targets it.
            controlPanel.DeclarePeripheralDevice(peripheralDeviceAddr, null, false);
            isConfigEmpty = false;
        }

        public override ushort GetVersion()
        {
            controlPanel.GetPeripheralDeviceAt(peripheralDeviceAddr).PrepareSend(OSDP.ID, null);
            controlPanel.SingleStep(peripheralDeviceAddr);

            // Anything but a PDID reply gives 0, which ConnectEx treats as no reader present.
            if (controlPanel.GetPeripheralDeviceAt(peripheralDeviceAddr).LastReceivedFrame.Code != OSDPv2.OSDP_REPLY_PDID)
                return 0;
            else
                return (ushort)controlPanel.getVersionfromPDID(controlPanel.GetPeripheralDeviceAt(peripheralDeviceAddr).LastReceivedFrame.Data);
        }

        public override bool SupportsSoftReset()
        {
            return true;
        }

        public override bool SoftReset()
        {
            // The reset is issued, then one reply is read within timeOut; only an ACK counts as
            // success.
            if (!controlPanel.ResetDevice(peripheralDeviceAddr))
                return false;

            byte[] response = RecvResponse();
            if (response == null)
                return false;

            return ResponseIsAck(response);
        }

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
            return true;
        }

        public override bool ReadRegister1(byte register, out byte[] value)
        {
            value = null;
            return false;
        }

        public override bool WriteRegister1(byte ident, byte[] value)
        {
            if (value.Length == 0)
            {
                return EraseRegister1(ident);
            }

            // A written register makes the configuration no longer empty
            isConfigEmpty = false;
            // isConfigEmpty stays cleared even if this write then fails.
            if (!controlPanel.WriteRegister(peripheralDeviceAddr, ident, value))
                return false;

            byte[] response = RecvResponse();
            if (response == null)
                return false;

            return ResponseIsAck(response);

        }

        /// <summary>
        /// After clearing everything, isConfigEmpty makes later single-register erases no-ops
        /// until a register is written.
        /// </summary>
        public bool EraseAllRegisters(byte addr)
        {
            // addr comes from the caller rather than peripheralDeviceAddr; Connect passes that
            // same address.
            if (!controlPanel.ClearAllRegisters(addr))
                return false;

            byte[] response = RecvResponse();
            if (response == null)
                return false;

            // The flag is set only when the device acknowledges the clear.
            isConfigEmpty = ResponseIsAck(response);
            return isConfigEmpty;
        }

        public override bool EraseRegister1(byte ident)
        {
            // After a confirmed clear-all there is nothing to erase, so the call returns true
            // without sending. Otherwise an empty value is written to the register and must be
            // ACKed.
            if (!isConfigEmpty)
            {
                if (!controlPanel.WriteRegister(peripheralDeviceAddr, ident, new byte[] { }))
                    return false;

                byte[] response = RecvResponse();
                if (response == null)
                    return false;
                return ResponseIsAck(response);
            }
            
            return true;
        }

        public override bool LoadKeySecureElement(byte entry, byte[] value)
        {
            if (!controlPanel.WriteSecureElementEntry(peripheralDeviceAddr, entry, value))
                return false;

            byte[] response = RecvResponse();
            if (response == null)
                return false;

            return ResponseIsAck(response);
        }

        public override bool ClearKeySecureElement(byte entry)
        {
            // Clearing is a load with a null value; how that is encoded is left to
            // WriteSecureElementEntry.
            return LoadKeySecureElement(entry, null);
        }

        private bool ResponseIs(byte[] response, byte expectedCode)
        {
            if (response == null)
            {
                return false;
            }

            // The raw bytes are parsed as a frame; unparsable data or any other reply code counts
            // as a mismatch.
            OSDPFrame resp_frame = OSDPFrame.Deserialize(response);
            if (resp_frame == null || resp_frame.Code != expectedCode)
            {
                return false;
            }

            return true;
        }

        private bool ResponseIsAck(byte[] response)
        {
            return ResponseIs(response, OSDPv2.OSDP_ACK);
        }

        public override bool Connect()
        {

            // 38400 matches the constructor's rate and is tried first, then 9600, 19200 and
            // 115200.
            int[] baudrateRange = {38400, 9600, 19200,115200};
            bool ok_connect = false;

            for (int j = 0; j < baudrateRange.Length && !ok_connect; j++)
            {
                // The inner loop calls Connect with the outer rate, so each rate is tried up to
                // four times before the next one.
                for (int i = 0; i < baudrateRange.Length; i++)
                {

                    if (Connect(baudrateRange[j]) == true)
                    {
                        ok_connect = true;
                        break;
                    }

                }
            }

            // The sequence is reset whether or not a rate was found. A found rate yields true only
            // if the full register clear is also ACKed.
            controlPanel.GetPeripheralDeviceAt(peripheralDeviceAddr).ResetSequence();
            return ok_connect && EraseAllRegisters(peripheralDeviceAddr);

        }

        private bool Connect(int baudrate)
        {
            if (!ConnectEx(baudrate))
            {
                // Closing after a failed attempt lets the next attempt reopen at another rate.
                Disconnect();
                return false;
            }

            return true;
        }

        private bool ConnectEx(int baudrate)
        {

            controlPanel.SetBaudrate(baudrate);

            if (controlPanel.Open() == true)
            {

                VeldaNix.LibCs.Logger.Trace("Serial port is open");
                VeldaNix.LibCs.Logger.Trace("Trying to communicate with reader...");

                /* We greet the reader */

                // No reply leaves no frame and a bad one makes SingleStep throw: either way the
                // reader is absent at this baud rate.
                uint version;
                try
                {
                    controlPanel.SingleStep(peripheralDeviceAddr);

                    OSDPFrame frame = controlPanel.GetPeripheralDeviceAt(peripheralDeviceAddr).LastReceivedFrame;
                    if (frame == null || frame.Code != OSDPv2.OSDP_ACK)
                    {
                        VeldaNix.LibCs.Logger.Trace("Reader is absent");
                        return false;
                    }
                    else
                        VeldaNix.LibCs.Logger.Trace("Reader is present");

                    // A zero version means no PDID reply, which fails this attempt below even
                    // after an ACK.
                    version = GetVersion();
                }
                catch (Exception e)
                {
                    VeldaNix.LibCs.Logger.Trace("Reader is absent: " + e.Message);
                    return false;
                }

                if (version != 0)
                {
                    VeldaNix.LibCs.Logger.Trace("Ok");
                    VeldaNix.LibCs.Logger.Trace(String.Format("Version = {0}", version));
                    return true;
                }
                else
                {
                    VeldaNix.LibCs.Logger.Trace("Ko");
                }

            }
            else
            {

                VeldaNix.LibCs.Logger.Trace("Error while opening serial port");
                return false;
            }

            return false;
        }

        public override void Disconnect()
        { 
                // Runs after every failed baud-rate attempt as well as on request, and only closes
                // the control panel.
                controlPanel.Close();
        }

        //
        // Specialized resceive methods
        //

        private byte[] RecvResponse()
        {
            return WaitResponse(timeOut);
        }

        byte[] WaitResponse(int timeout_ms)
        {
            // The received bytes go to AnalyseReceivedFrame for this address before being returned
            // raw; callers reject a null result.
            byte[] response = controlPanel.ReceiveFrame(timeout_ms);
            controlPanel.AnalyseReceivedFrame(response, peripheralDeviceAddr);
            return response;
        }
    }
}
