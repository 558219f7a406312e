/*
 * Drives a reader over a serial port using a line-based text protocol. Connect opens the port with
 * "38400:8:N:1" and no handshake, reads and discards whatever the reader already sent, then probes
 * with "info" to decide whether commands need an ESC prefix. Each command is written as text
 * ending in CR LF. Replies are read line by line until a prompt appears or a read times out. The
 * port and the escape flag are state shared by every method, and commands yield false or null
 * until Connect has opened the port.
 */
using System;
using VeldaNix.LibCs;
using System.IO.Ports;
using MultiConf.Properties;


namespace MultiConf.Classes
{
    public class ReaderIwm2Serial : ReaderIwm2
    {
        private string comm_port;
        private SerialPort _port;
        public string ReaderInfo;

        /// <summary>
        /// When true, each command is preceded by an ESC byte. GetInfo turns it off if the reader
        /// gives no reply to the prefixed form, and that choice then holds for later commands.
        /// </summary>
        bool _escape = true;

        public ReaderIwm2Serial(string comm_port)
        {
            readerPort = comm_port;
            this.comm_port = comm_port;
        }

        public override bool SupportsSoftReset()
        {
            return true;
        }

        public override bool SoftReset()
        {
            // Only the write is checked, since no reply is awaited, so true does not mean the
            // reader actually reset.
            return SendCommand("reset");
        }

        public override bool Connect()
        {
            return Connect("38400:8:N:1");
        }

        private bool Connect(string comm_settings)
        {
            return Connect(new CommSettings(comm_settings));
        }

        /// <summary>
        /// An already open port is closed first, so Connect can be called again to reopen.
        /// </summary>
        private bool Connect(CommSettings comm_settings)
        {
            // close
            if (_port != null)
            {
                _port.Close();
                _port = null;
            }

            // Handshake is forced to None whatever the settings string gave, so the trace and the
            // opened port agree.
            comm_settings.Handshake = Handshake.None;

            // Trace
            Logger.Trace("Opening comm: " + comm_port + ", baudrate=" + comm_settings.BitRate + ", data=" + comm_settings.DataBits + ", stop=" + comm_settings.StopBits + ", parity=" + comm_settings.Parity + ", handshake=" + comm_settings.Handshake);

            // config
            _port = new SerialPort(
                comm_port,
                comm_settings.BitRate,
                comm_settings.Parity,
                comm_settings.DataBits,
                comm_settings.StopBits
            );

            try
            {
                _port.Handshake = Handshake.None;
            }
            catch (Exception ex)
            {
                _port = null;
                Logger.Trace("Exception in Serial:SetConfig : " + ex.Message);
                return false;
            }

            // These timeouts last only until the first read, because WaitResponse sets ReadTimeout
            // on every call.
            _port.ReadTimeout = 1000;
            _port.WriteTimeout = 1000;

            try
            {
                _port.Open();
            }
            catch (Exception ex)
            {
                _port = null;
                Logger.Trace("Exception in Serial:Open : " + ex.Message);
                return false;
            }

            if (!_port.IsOpen)
            {
                _port = null;
                Logger.Trace("Erreur port COM non ouvert");
                return false;
            }

            Logger.Trace("Serial port is open");

            // No prompt is given, so lines are collected until a ReadLine waits 3000 ms without
            // data. This drops any banner or stale output before the info probe.
            RecvResponse();

            // Connect reports success even when GetInfo fails, in which case ReaderInfo is null or
            // empty.
            GetInfo();

            return true;
        }

        public override void Disconnect()
        {
            if (_port != null)
            {
                Logger.Trace("Disconnect");
                _port.Close();
                _port = null;
            }
        }

        private bool SendCommand(string command)
        {
            if (_port == null)
            {
                return false;
            }

            try
            {
                if (_escape)
                {
                    Logger.Trace("<< [ESC]" + command);
                    _port.Write("\x1B");
                }
                else
                {
                    Logger.Trace("<< " + command);
                }
                _port.Write(command + "\r\n");
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        private string RecvResponse()
        {
            return WaitResponse(null, 3000);
        }

        private string WaitResponse(string prompt, int timeout_ms)
        {
            if (_port == null)
            {
                return null;
            }

            string response = null;

            try
            {
                // The timeout applies to each ReadLine, not to the whole exchange. A reader that
                // keeps sending lines without the prompt keeps this loop running past timeout_ms.
                _port.ReadTimeout = timeout_ms;
                bool prompted = false;
                do
                {
                    var line = _port.ReadLine();
                    if (line == null)
                        break;

                    // The prompt is looked for before trimming, which would strip its space.
                    prompted = (prompt != null) && line.Contains(prompt);
                    // Trim also drops the CR left before the default "\n" line ending.
                    line = line.Trim();
                    Logger.Trace(">> " + line);
                    if (response == null)
                        response = line;
                    else
                        response += "\n" + line;
                } while (!prompted);
            }
            catch (Exception)
            {
            }

            // A timeout exception ends the loop, but the lines gathered so far are still returned.
            // For example, lines "A" then "B> " with prompt "> " give "A\nB>". Null comes back
            // only if no line arrived.
            return response;
        }

        protected override string SendCommandWaitResponse(string command, string prompt, int timeout_ms)
        {
            if (_port == null)
            {
                return null;
            }

            if (!SendCommand(command))
                return null;

            return WaitResponse(prompt, timeout_ms);
        }

        public bool GetInfo()
        {
            // Starting from true makes each call try the ESC form before falling back to plain
            // commands.
            _escape = true;
            ReaderInfo = SendCommandWaitResponse("info", "> ", 3000);
            if (String.IsNullOrEmpty(ReaderInfo))
            {
                Logger.Trace("Setting escape to false");
                _escape = false;
                ReaderInfo = SendCommandWaitResponse("info", "> ", 3000);
                if (String.IsNullOrEmpty(ReaderInfo))
                    return false;
            }


            return true;
        }
    }
}
