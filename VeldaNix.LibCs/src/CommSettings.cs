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
            string[] p = (spec ?? "").Split(':');
            if (p.Length > 0 && p[0] != "") BitRate = int.Parse(p[0]);
            if (p.Length > 1 && p[1] != "") DataBits = int.Parse(p[1]);
            if (p.Length > 2 && p[2] != "")
            {
                switch (char.ToUpper(p[2][0]))
                {
                    case 'E': Parity = Parity.Even; break;
                    case 'O': Parity = Parity.Odd; break;
                    case 'M': Parity = Parity.Mark; break;
                    case 'S': Parity = Parity.Space; break;
                    default: Parity = Parity.None; break;
                }
            }
            if (p.Length > 3 && p[3] != "")
            {
                switch (p[3])
                {
                    case "1.5": StopBits = StopBits.OnePointFive; break;
                    case "2": StopBits = StopBits.Two; break;
                    default: StopBits = StopBits.One; break;
                }
            }
        }
    }
}
