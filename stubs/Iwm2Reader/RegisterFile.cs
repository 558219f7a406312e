// Part of the reader stand-ins: the registers a simulated reader keeps, written after every change
// to a text file ("XX=HEX" a line, "#" lines for counters) so they can be read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace VeldaNixStubs
{
    public class RegisterFile
    {
        public SortedDictionary<string, string> Registers = new SortedDictionary<string, string>(StringComparer.Ordinal);
        public SortedDictionary<string, int> Counters = new SortedDictionary<string, int>(StringComparer.Ordinal);
        string path;

        public RegisterFile(string path)
        {
            this.path = path;
            Save();
        }

        public void Set(string key, string hex)
        {
            if (string.IsNullOrEmpty(hex)) Registers.Remove(key); else Registers[key] = hex;
            Save();
        }

        public void Clear(string prefix)
        {
            foreach (string k in new List<string>(Registers.Keys))
                if (k.StartsWith(prefix))
                    Registers.Remove(k);
            Save();
        }

        public void Count(string what)
        {
            int n;
            Counters.TryGetValue(what, out n);
            Counters[what] = n + 1;
            Save();
        }

        void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var c in Counters) sb.Append("# ").Append(c.Key).Append('=').Append(c.Value).Append('\n');
            foreach (var r in Registers) sb.Append(r.Key).Append('=').Append(r.Value).Append('\n');
            if (path != null) File.WriteAllText(path, sb.ToString());
        }
    }
}
