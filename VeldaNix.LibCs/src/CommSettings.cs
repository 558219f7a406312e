/*
 * Parses a colon-separated serial specification into the fields of the object, keeping the default
 * for every part that is missing or empty. The parser never sets Handshake, so it stays None.
 */
using System;
using System.IO.Ports;

namespace VeldaNix.LibCs
{
    /// <summary>
    /// Serial settings written as "baudrate:databits:parity:stopbits", e.g. "38400:8:N:1"
    /// (parity N, E, O, M or S; stop bits 1, 1.5 or 2). Missing parts keep 9600:8:N:1.
    /// </summary>
    public class CommSettings
    {
        public int BitRate = 9600;
        public int DataBits = 8;
        public Parity Parity = Parity.None;
        public StopBits StopBits = StopBits.One;
        public Handshake Handshake = Handshake.None;

        public CommSettings(string spec)
        {
            // A null or empty spec gives one empty part, so every field keeps its default; parts
            // after the fourth are ignored.
            string[] parts = (spec ?? "").Split(':');
            // A non-numeric bit rate or data-bit count makes int.Parse throw.
            if (parts.Length > 0 && parts[0] != "") BitRate = int.Parse(parts[0]);
            if (parts.Length > 1 && parts[1] != "") DataBits = int.Parse(parts[1]);
            if (parts.Length > 2 && parts[2] != "")
            {
                // Only the first letter counts, in any case, so "even" gives Even; an unknown
                // letter gives None.
                switch (char.ToUpper(parts[2][0]))
                {
                    case 'E': Parity = Parity.Even; break;
                    case 'O': Parity = Parity.Odd; break;
                    case 'M': Parity = Parity.Mark; break;
                    case 'S': Parity = Parity.Space; break;
                    default: Parity = Parity.None; break;
                }
            }
            if (parts.Length > 3 && parts[3] != "")
            {
                // Compared as exact text: "1.5" and "2" are recognized, anything else gives one
                // stop bit. For example, "19200::E" gives 19200 bauds, 8 data bits, even parity
                // and one stop bit.
                switch (parts[3])
                {
                    case "1.5": StopBits = StopBits.OnePointFive; break;
                    case "2": StopBits = StopBits.Two; break;
                    default: StopBits = StopBits.One; break;
                }
            }
        }
    }
}
