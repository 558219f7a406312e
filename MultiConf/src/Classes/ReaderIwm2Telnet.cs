/*
 * Drives an iWM2 reader through a Telnet session. Connect pings the host, opens port 23 and waits
 * for the password prompt, and AuthenticateUser then sends the password and looks for the command
 * prompt. Text arrives on the telnet library's data callback and is appended to a shared list. The
 * WaitResponse overloads drain that list under its lock, joining chunks until a prompt substring
 * appears or a wait for new data times out. The wait_password flag ties the calls together:
 * authentication is refused until Connect has seen the prompt.
 */
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows.Forms;
using VeldaNix.LibCs.Net;
using VeldaNix.LibCs.Net.Telnet;
using VeldaNix.RFIDScanner;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MultiConf.Classes
{
    /// <summary>
    /// iWM2 reader over Telnet on port 23; incoming text is buffered by the receive callback and
    /// consumed by WaitResponse.
    /// </summary>
    public class ReaderIwm2Telnet : ReaderIwm2
    {
        /// <summary>
        /// Used as the ping target and the Telnet host name, and also stored in readerPort by the
        /// constructor.
        /// </summary>
        string address;
        TelnetWrapper telnet;
        /// <summary>
        /// Set to true by Connect once the password prompt arrives and again after a denied
        /// password; the shown code never sets it back to false.
        /// </summary>
        bool wait_password;
        // List of buffered data from the telnet channel
        private List<string> telnet_data = new List<string>();

        /// <summary>
        /// Both handlers are attached once here. Text received outside any wait stays queued in
        /// telnet_data and is read by the next WaitResponse call, where it counts toward that
        /// call's prompt match.
        /// </summary>
        public ReaderIwm2Telnet(string address)
        {
            readerPort = address;
            this.address = address;
            telnet = new TelnetWrapper();
            telnet.Disconnected += OnDisconnect;
            telnet.DataAvailable += OnDataAvailable;
        }

        /*
         * 
         * Support for authentication
         * 
         */

        public override bool AuthenticationRequired()
        {
            return true;
        }

        /// <summary>
        /// Valid only after Connect saw the password prompt; success is recognised by the "&gt; "
        /// command prompt.
        /// </summary>
        public override bool AuthenticateUser(string PinOrPassword)
        {
            if (!wait_password)
            {
                Logger.Trace("Login:invalid state");
                return false;
            }

            Logger.Trace("Sending password");
            telnet.SendLine(PinOrPassword + "\n");
            // Either prompt ends the wait. On a wrong password the reader shows "Password? "
            // again, which is treated as a denial below.
            string response = WaitResponse("Password? ", "> ", 3000);

            if (response == null)
            {
                Logger.Trace("No response after password");
                return false;
            }
            else if (response.Contains("> "))
            {
                Logger.Trace("Password is OK");

                return true;
            }
            else if (response.Contains("Password? "))
            {
                Logger.Trace("Password denied");
                wait_password = true;
                return false;
            }
            else
            {
                Logger.Trace("Login failed");
                return false;
            }
        }

        /*
         * 
         * Support for SoftReset
         * 
         */

        public override bool SupportsSoftReset()
        {
            return true;
        }

        public override bool SoftReset()
        {
            // Returns true as soon as the line is sent. SendCommand fails only when the link is
            // down or a send throws, not when the echo is missing.
            return SendCommand("reset");
        }

        /*
         * 
         * Callbacks from network channel
         * 
         */

        private void OnDisconnect(object sender, EventArgs e)
        {
            Logger.Trace("   [disconnected]");
        }

        private void OnDataAvailable(object sender, DataAvailableEventArgs e)
        {
            // Runs on the telnet library's receive path. Each chunk is queued whole, without being
            // split into lines.
            Logger.Trace("   [receiving]");
            string data = e.Data;
            Logger.Trace(data);
            lock (telnet_data)
                telnet_data.Add(data);
        }

        /*
         * 
         * Connection management
         * 
         */

        private bool Ping()
        {
            Logger.Trace("Ping " + address);

            System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
            System.Net.NetworkInformation.PingReply reply = null;

            // Up to three pings of 250 ms each are tried before the Telnet connection is
            // attempted.
            for (int i = 0; i < 3; i++)
            {
                // Each attempt has a 250 ms timeout, and the first Success ends the loop. After
                // three failures, the status of the last reply is logged.
                reply = ping.Send(address, 250);
                if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    Logger.Trace("Ping OK!");
                    return true;
                }
            }
            if (reply != null)
            {
                Logger.Trace("Ping KO: " + reply.Status.ToString());
            }
            else
            {
                Logger.Trace("Ping KO");
            }
            return false;
        }

        public override bool Connect()
        {
            if (!Ping())
            {
                return false;
            }

            telnet.TerminalType = "NETWORK-VIRTUAL-TERMINAL";
            telnet.Hostname = address;
            telnet.Port = 23;

            Logger.Trace("Telnet " + address);
            try
            {
                telnet.Connect();
            }
            catch (Exception e)
            {
                Logger.Trace(e.Message);
                return false;
            }

            // The Connected check catches a connect call that returns without throwing but leaves
            // no session.
            if (!telnet.Connected)
            {
                Logger.Trace("Connexion failed");
                return false;
            }
            else
            {
                Logger.Trace("Connected!");
            }

            // Receiving starts only after the socket is confirmed. It must happen before the
            // prompt wait, because WaitResponse reads only what the data callback has queued.
            telnet.StartReceiving();
            // Connect only succeeds once the reader shows its password prompt, which
            // AuthenticateUser relies on.
            if (WaitResponse("Password? ", 3000) == null)
            {
                Logger.Trace("No password prompt after connect");
                // Closes the session so that a failed Connect leaves no socket open.
                telnet.Close();
                return false;
            }
            wait_password = true;

            return true;
        }

        public override void Disconnect()
        {
            // Disconnect does nothing if there is no wrapper or no live session, so calling it
            // twice is harmless.
            if (telnet == null)
            {
                return;
            }
            if (!telnet.Connected)
            {
                return;
            }

            Logger.Trace("Exit...");
            try
            {
                // Sends exit and briefly waits for a line so the reader sees the logout before the
                // socket closes.
                telnet.SendLine("exit\n");
                // Whatever comes back, or a null on timeout, is ignored; the disconnect follows
                // either way.
                WaitResponse("\n", 250);

                Logger.Trace("Deconnexion...");
                telnet.Disconnect();
                Logger.Trace("Deconnecte!");
            }
            catch (Exception e)
            {
                // Errors from sending exit or closing are only logged, so Disconnect never throws.
                Logger.Trace(e.Message);
            }
        }

        /*
         * 
         * Low level functions
         * 
         */

        bool SendCommand(string command)
        {
            // The echo is waited for but its absence only logs; the command still counts as sent.
            string response;

            // When the link is down, false is returned and nothing is sent.
            if (!telnet.Connected)
            {
                return false;
            }

            try
            {
                Logger.Trace("<< " + command);
                telnet.SendLine(command + "\n");
                // The "\n" prompt ends the wait at the first chunk that contains a newline, which
                // is normally the echoed command line.
                response = WaitResponse("\n", 1500);
                if (response == null)
                {
                    Logger.Trace("   [pas d'echo?]");
                }
            }
            catch (Exception e)
            {
                Logger.Trace(e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns as soon as either prompt appears in the accumulated text; with both prompts null
        /// it keeps reading until the link drops.
        /// </summary>
        private string WaitResponse(string prompt1, string prompt2, int timeout_ms)
        {
            // Stays null until the first chunk is taken. A timeout or a dropped link returns null
            // even when text was gathered, so that partial text is lost.
            string response = null;

            while (telnet.Connected)
            {
                // One chunk is moved per pass, and both prompts are tested against the whole
                // accumulated text. A prompt split across chunks is still found: after "Pass" and
                // then "word? ", the text contains "Password? ".
                while (telnet_data.Count > 0)
                {
                    if (response == null)
                    {
                        response = "";
                    }
                    // telnet_data is filled by the receive callback and drained here; the two
                    // share the list under its lock.
                    lock (telnet_data)
                    {
                        response += telnet_data[0];
                        telnet_data.RemoveAt(0);
                    }
                    if (prompt1 != null && response.Contains(prompt1))
                    {
                        Logger.Trace(">> " + response);
                        return response;
                    }
                    if (prompt2 != null && response.Contains(prompt2))
                    {
                        Logger.Trace(">> " + response);
                        return response;
                    }
                }
                // Timeout is measured per wait for new data, not for the whole reply.
                if (!telnet.WaitReceive(timeout_ms))
                {
                    // With a prompt given, a quiet period longer than timeout_ms ends the wait.
                    // With both prompts null, the loop just waits again.
                    if (prompt1 != null || prompt2 != null)
                    {
                        Logger.Trace("   [timeout]");
                        return null;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Single-prompt form of the overload above, with the same draining, matching and timeout
        /// rules.
        /// </summary>
        private string WaitResponse(string prompt, int timeout_ms)
        {
            string response = null;

            while (telnet.Connected)
            {
                while (telnet_data.Count > 0)
                {
                    if (response == null)
                    {
                        response = "";
                    }
                    lock (telnet_data)
                    {
                        response += telnet_data[0];
                        telnet_data.RemoveAt(0);
                    }
                    // Text that follows the prompt in the same chunk is returned with it. Later
                    // chunks stay queued for the next wait.
                    if (prompt != null && response.Contains(prompt))
                    {
                        Logger.Trace(">> " + response);
                        return response;
                    }
                }
                if (!telnet.WaitReceive(timeout_ms))
                {
                    if (prompt != null)
                    {
                        Logger.Trace("   [timeout]");
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns everything received after the command up to and including the chunk that holds
        /// the prompt, so the reader's echo may be at the start. Returns null if the link is down,
        /// the wait times out, or a send throws.
        /// </summary>
        protected override string SendCommandWaitResponse(string command, string prompt, int timeout_ms)
        {
            if (!telnet.Connected)
            {
                return null;
            }

            try
            {
                Logger.Trace("<< " + command);

                telnet.SendLine(command + "\n");

                // A null prompt makes this wait until the link drops.
                return WaitResponse(prompt, timeout_ms);
            }
            catch (Exception e)
            {
                Logger.Trace(e.Message);
                return null;
            }
        }
    }
}
