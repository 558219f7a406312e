// Stand-in for an IWM2 reader's command line, as MultiConf's ReaderIwm2Telnet and
// ReaderIwm2Serial drive it: over telnet (password prompt "Password? ", then the "> " prompt) or
// over a serial line (commands may start with ESC, lines end with CRLF, the prompt is a "> " line).
// Commands: info, cfgII=HEX (write register II), cfgII=!! (erase), reset, exit. The registers are
// kept in memory and written to --regs FILE after every change.
//   mono bin/iwm2-reader-sim.exe --telnet [--listen 127.0.0.1] [--port 23] [--password PW] [--regs FILE]
//   mono bin/iwm2-reader-sim.exe --serial /dev/ttyUSB90 [--regs FILE]
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using VeldaNixStubs;

namespace Iwm2ReaderSim
{
    class Program
    {
        static RegisterFile regs;
        static object locker = new object();

        static int Main(string[] args)
        {
            string telnetAddress = "127.0.0.1", serial = null, password = "1234", regsPath = null;
            int port = 23;
            bool telnet = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--telnet": telnet = true; break;
                    case "--listen": telnetAddress = args[++i]; break;
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--password": password = args[++i]; break;
                    case "--serial": serial = args[++i]; break;
                    case "--regs": regsPath = args[++i]; break;
                    default:
                        Console.Error.WriteLine("usage: iwm2-reader-sim (--telnet [--listen ADDR] [--port N] [--password PW] | --serial LINK) [--regs FILE]");
                        return 1;
                }
            }
            if (telnet == (serial != null))
            {
                Console.Error.WriteLine("give either --telnet or --serial LINK");
                return 1;
            }
            regs = new RegisterFile(regsPath);
            if (telnet)
                RunTelnet(telnetAddress, port, password);
            else
                RunSerial(serial);
            return 0;
        }

        /// <summary>One command line in, the reply text out (without the prompt); null for exit.</summary>
        static string Execute(string line)
        {
            lock (locker)
            {
                Console.WriteLine("<< " + line);
                if (line == "info")
                    return "VeldaNix IWM2 reader (sim)\r\nFirmware 2.07\r\nSerial SIM-IWM2-0001\r\n";
                if (line == "reset")
                {
                    regs.Count("resets");
                    return "Restarting\r\n";
                }
                if (line == "exit")
                    return null;
                Match m = Regex.Match(line, "^cfg([0-9A-Fa-f]{2})=(!!|([0-9A-Fa-f]{2})+)$");
                if (m.Success)
                {
                    string reg = m.Groups[1].Value.ToUpper();
                    string value = m.Groups[2].Value.ToUpper();
                    regs.Set(reg, value == "!!" ? null : value);
                    Console.WriteLine("   " + reg + "=" + (value == "!!" ? "(erased)" : value));
                    return "OK\r\n";
                }
                return "ERROR unknown command\r\n";
            }
        }

        static void RunSerial(string link)
        {
            Pty pty = new Pty(link);
            Console.WriteLine("IWM2 serial reader on " + link + " (" + pty.SlavePath + ")");
            AppDomain.CurrentDomain.ProcessExit += (s, e) => pty.Remove();
            byte[] buffer = new byte[256];
            StringBuilder line = new StringBuilder();
            for (;;)
            {
                int n = pty.Read(buffer);
                for (int i = 0; i < n; i++)
                {
                    char c = (char)buffer[i];
                    if (c == '\x1B')
                        continue;
                    if (c != '\r' && c != '\n')
                    {
                        line.Append(c);
                        continue;
                    }
                    string cmd = line.ToString().Trim();
                    line.Clear();
                    if (cmd.Length == 0)
                        continue;
                    string reply = Execute(cmd);
                    if (reply != null && cmd != "reset")
                        reply += "> \r\n";
                    if (reply != null)
                        pty.Write(Encoding.ASCII.GetBytes(reply));
                }
            }
        }

        static void RunTelnet(string address, int port, string password)
        {
            TcpListener listener = new TcpListener(IPAddress.Parse(address), port);
            listener.Start();
            Console.WriteLine("IWM2 telnet reader on " + address + ":" + port);
            for (;;)
            {
                TcpClient client = listener.AcceptTcpClient();
                Console.WriteLine("[connected]");
                try { TelnetSession(client.GetStream(), password); }
                catch (Exception e) { Console.WriteLine("[" + e.Message + "]"); }
                client.Close();
                Console.WriteLine("[disconnected]");
            }
        }

        const byte IAC = 255, SB = 250, SE = 240, WILL = 251, SGA = 3;

        static void TelnetSession(NetworkStream stream, string password)
        {
            Action<string> send = s => { byte[] b = Encoding.ASCII.GetBytes(s); stream.Write(b, 0, b.Length); };
            stream.Write(new byte[] { IAC, WILL, SGA }, 0, 3);
            send("VeldaNix IWM2 reader (sim)\r\nPassword? ");
            bool authenticated = false;
            byte[] buffer = new byte[256];
            StringBuilder line = new StringBuilder();
            int state = 0;
            for (;;)
            {
                int n = stream.Read(buffer, 0, buffer.Length);
                if (n <= 0)
                    return;
                for (int i = 0; i < n; i++)
                {
                    byte b = buffer[i];
                    // strip the client's option negotiation
                    if (state == 1) { state = (b == SB) ? 3 : (b >= WILL) ? 2 : 0; continue; }
                    if (state == 2) { state = 0; continue; }
                    if (state == 3) { if (b == IAC) state = 4; continue; }
                    if (state == 4) { state = (b == SE) ? 0 : 3; continue; }
                    if (b == IAC) { state = 1; continue; }
                    if (b == '\r') continue;
                    if (b != '\n') { line.Append((char)b); continue; }

                    string text = line.ToString();
                    line.Clear();
                    if (!authenticated)
                    {
                        authenticated = text == password;
                        Console.WriteLine(authenticated ? "[password accepted]" : "[password denied]");
                        send(authenticated ? "Welcome\r\n> " : "Access denied\r\nPassword? ");
                        continue;
                    }
                    if (text.Trim().Length == 0)
                    {
                        send("> ");
                        continue;
                    }
                    string reply = Execute(text.Trim());
                    if (reply == null)
                    {
                        send("Bye\r\n");
                        return;
                    }
                    send(reply + "> ");
                }
            }
        }
    }
}
