/*
 * Opens a TCP connection with Connect; StartReceiving then runs a background thread that reads the
 * socket, removes telnet command sequences, refuses option requests and passes the remaining text
 * of each read to DataAvailable. WaitReceive lets another thread block until new text or the end
 * of the connection is signalled. SendLine writes raw ASCII bytes on the caller's thread. Close
 * stops the loop, and Disconnected is raised only when the connection ends from the other side or
 * by an error.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace VeldaNix.LibCs.Net.Telnet
{
    public class DataAvailableEventArgs : EventArgs
    {
        public DataAvailableEventArgs(string data)
        {
            Data = data;
        }

        public string Data { get; private set; }
    }

    public delegate void DataAvailableEventHandler(object sender, DataAvailableEventArgs e);

    /// <summary>
    /// A telnet client over TcpClient. The receive thread strips the telnet option negotiation
    /// (every option asked for is refused) and raises DataAvailable with the text.
    /// </summary>
    public class TelnetWrapper
    {
        const byte IAC = 255, DONT = 254, DO = 253, WONT = 252, WILL = 251, SB = 250, SE = 240;

        private TcpClient client;
        private NetworkStream stream;
        private Thread receiver;
        /// <summary>
        /// Auto-reset event: the receive thread sets it, and each successful WaitReceive consumes
        /// one signal.
        /// </summary>
        private AutoResetEvent received = new AutoResetEvent(false);
        /// <summary>
        /// Volatile because Close writes it from one thread while ReceiveLoop reads it on another.
        /// </summary>
        private volatile bool connected;

        public event EventHandler Disconnected;
        public event DataAvailableEventHandler DataAvailable;

        public string TerminalType { get; set; }
        public string Hostname { get; set; }
        public int Port { get; set; }

        public TelnetWrapper()
        {
            Port = 23;
        }

        public bool Connected { get { return connected; } }

        /// <summary>Throws when the host cannot be reached.</summary>
        public void Connect()
        {
            client = new TcpClient();
            client.Connect(Hostname, Port);
            stream = client.GetStream();
            // StartReceiving must come after this: ReceiveLoop needs the stream, and with
            // connected false its loop exits at once.
            connected = true;
        }

        public void StartReceiving()
        {
            receiver = new Thread(ReceiveLoop);
            // A background thread, so a read that is still blocked doesn't keep the process alive.
            receiver.IsBackground = true;
            receiver.Start();
        }

        /// <summary>True when data came in within timeout_ms (or since the last call).</summary>
        public bool WaitReceive(int timeout_ms)
        {
            return received.WaitOne(timeout_ms);
        }

        public void SendLine(string s)
        {
            // No line ending is added, so the caller must include one. Encoding.ASCII turns other
            // characters into '?' and never yields byte 255, so no IAC byte needs doubling.
            byte[] data = Encoding.ASCII.GetBytes(s);
            stream.Write(data, 0, data.Length);
        }

        public void Close()
        {
            // Clearing the flag before closing the socket makes the blocked Read fail with
            // wasConnected false, so a local close never raises Disconnected.
            connected = false;
            if (client != null)
                client.Close();
        }

        public void Disconnect()
        {
            Close();
        }

        private void ReceiveLoop()
        {
            byte[] buffer = new byte[1024];
            // The state survives across reads, so a command split between two reads is still
            // parsed.
            int state = 0; // 0 data, 1 after IAC, 2 option byte, 3 subnegotiation, 4 IAC in subnegotiation
            byte verb = 0;
            try
            {
                while (connected)
                {
                    // A read of 0 bytes means the other side closed the connection.
                    int n = stream.Read(buffer, 0, buffer.Length);
                    if (n <= 0)
                        break;
                    List<byte> text = new List<byte>();
                    for (int i = 0; i < n; i++)
                    {
                        byte b = buffer[i];
                        switch (state)
                        {
                            case 0:
                                if (b == IAC) state = 1; else text.Add(b);
                                break;
                            case 1:
                                // A doubled IAC is a literal 255 data byte. A subnegotiation is
                                // skipped until IAC SE. Any other command byte after IAC is
                                // dropped.
                                if (b == IAC) { text.Add(b); state = 0; }
                                else if (b == DO || b == DONT || b == WILL || b == WONT) { verb = b; state = 2; }
                                else if (b == SB) state = 3;
                                else state = 0;
                                break;
                            case 2:
                                // Every DO is answered with WONT and every WILL with DONT. DONT
                                // and WONT get no reply. For example IAC DO 24 sends back IAC WONT
                                // 24.
                                if (verb == DO) Reply(WONT, b);
                                else if (verb == WILL) Reply(DONT, b);
                                state = 0;
                                break;
                            case 3:
                                if (b == IAC) state = 4;
                                break;
                            case 4:
                                state = (b == SE) ? 0 : 3;
                                break;
                        }
                    }
                    if (text.Count > 0)
                    {
                        if (DataAvailable != null)
                            DataAvailable(this, new DataAvailableEventArgs(Encoding.ASCII.GetString(text.ToArray())));
                        received.Set();
                    }
                }
            }
            catch (Exception)
            {
            }

            bool wasConnected = connected;
            connected = false;
            // Set even when the connection ends, so a thread in WaitReceive wakes up and can check
            // Connected.
            received.Set();
            if (wasConnected && Disconnected != null)
                Disconnected(this, EventArgs.Empty);
        }

        private void Reply(byte verb, byte option)
        {
            stream.Write(new byte[] { IAC, verb, option }, 0, 3);
        }
    }
}
