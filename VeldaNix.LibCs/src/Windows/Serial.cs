using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace VeldaNix.LibCs.Windows
{
    public static class Serial
    {
        public class CommPortInfo
        {
            /// <summary>Shown to the user.</summary>
            public string Name;
            /// <summary>Passed to SerialPort.</summary>
            public string PortName;
        }

        /// <summary>
        /// The serial ports of this machine as the OS lists them (COMn on Windows, /dev/ttyS*,
        /// /dev/ttyUSB*, /dev/ttyACM* on Linux), sorted; empty when there are none.
        /// </summary>
        public static List<CommPortInfo> EnumCommPorts()
        {
            List<CommPortInfo> result = new List<CommPortInfo>();
            string[] names;
            try
            {
                names = SerialPort.GetPortNames();
            }
            catch (Exception e)
            {
                Logger.Trace("EnumCommPorts: " + e.Message);
                return result;
            }
            Array.Sort(names, StringComparer.Ordinal);
            foreach (string name in names)
            {
                CommPortInfo info = new CommPortInfo();
                info.PortName = name;
                info.Name = name;
                result.Add(info);
            }
            return result;
        }
    }
}
