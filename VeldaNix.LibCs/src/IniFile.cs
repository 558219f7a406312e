/*
 * Holds a whole INI file in memory as trimmed lines grouped by section, reading it once in the
 * constructor and writing it back only when SaveEx is called. GetSection maps a section name (null
 * meaning "") to its list of lines, creating the list on demand for writes. FindKey finds a
 * "key=value" line within one list. Reads, writes and erases change only the in-memory lists, and
 * both section names and keys match without regard to case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace VeldaNix.LibCs
{
    /// <summary>
    /// An INI text file: "[section]" headers and "key=value" lines. Lines before the first
    /// header belong to the section null. The order of sections and keys is kept on save.
    /// </summary>
    public class IniFile
    {
        readonly string fileName;
        // section name ("" for the lines outside any section) -> its raw lines
        readonly List<string> sectionNames = new List<string>();
        /// <summary>
        /// Because section names ignore case, "[Foo]" and "[foo]" share one list, and sectionNames
        /// keeps the spelling seen first. sectionNames fixes the order SaveEx writes in.
        /// </summary>
        readonly Dictionary<string, List<string>> sections = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public IniFile(string file, bool load = true)
        {
            fileName = file;
            // The "" section is created first, so it is always the first in sectionNames and is
            // written without a header.
            GetSection("", true);
            if (load && File.Exists(file))
            {
                List<string> current = sections[""];
                foreach (string raw in File.ReadAllLines(file))
                {
                    // Lines are trimmed and blank lines dropped, so indentation and blank lines
                    // don't survive a save. A repeated header adds its lines to the section that
                    // already exists. "[ a ]" names section "a".
                    string line = raw.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                        current = GetSection(line.Substring(1, line.Length - 2).Trim(), true);
                    else if (line.Length > 0)
                        current.Add(line);
                }
            }
        }

        List<string> GetSection(string section, bool create)
        {
            string name = section ?? "";
            List<string> lines;
            // With create false, a section that doesn't exist gives null, because TryGetValue sets
            // lines to null on a miss.
            if (!sections.TryGetValue(name, out lines) && create)
            {
                lines = new List<string>();
                sections[name] = lines;
                sectionNames.Add(name);
            }
            return lines;
        }

        static int FindKey(List<string> lines, string key)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                // Lines without '=' are skipped. The first line whose trimmed text before the
                // first '=' equals the key, ignoring case, wins.
                int eq = lines[i].IndexOf('=');
                if (eq >= 0 && string.Equals(lines[i].Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// The lines of a section (null: the lines before the first header). With rawLines the
        /// comment lines are kept too.
        /// </summary>
        public string[] ReadSection(string section, bool rawLines)
        {
            List<string> lines = GetSection(section, false);
            if (lines == null)
                return new string[0];
            if (rawLines)
                return lines.ToArray();
            // Lines were trimmed on load, so a comment indented in the file is still caught by
            // this test.
            return lines.FindAll(l => !l.StartsWith(";") && !l.StartsWith("#")).ToArray();
        }

        public string ReadString(string section, string key, string defaultValue)
        {
            List<string> lines = GetSection(section, false);
            int i = (lines == null) ? -1 : FindKey(lines, key);
            if (i < 0)
                return defaultValue;
            // The value is everything after the first '=', trimmed, so "k = v=w" gives "v=w".
            return lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
        }

        public void WriteString(string section, string key, string value)
        {
            List<string> lines = GetSection(section, true);
            int i = FindKey(lines, key);
            // A matching line is replaced whole, so its old spacing and key spelling give way to
            // key + "=" + value. A new key goes at the end of its section.
            string line = key + "=" + value;
            if (i < 0)
                lines.Add(line);
            else
                lines[i] = line;
        }

        public void Erase(string section, string key)
        {
            List<string> lines = GetSection(section, false);
            int i = (lines == null) ? -1 : FindKey(lines, key);
            // Only the first line with the key is removed. A duplicate further down would then be
            // found by the next read.
            if (i >= 0)
                lines.RemoveAt(i);
        }

        /// <summary>
        /// Writes the file; throws when it can't.
        /// </summary>
        public void SaveEx()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string name in sectionNames)
            {
                List<string> lines = sections[name];
                if (name != "")
                {
                    // A named section with no lines is left out, header and all, so a section
                    // emptied by Erase disappears from the file.
                    if (lines.Count == 0)
                        continue;
                    sb.Append("[").Append(name).Append("]").AppendLine();
                }
                foreach (string l in lines)
                    sb.AppendLine(l);
            }
            // The folder is created first, so the first save into a new per-user directory works.
            string dir = Path.GetDirectoryName(Path.GetFullPath(fileName));
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            File.WriteAllText(fileName, sb.ToString());
        }
    }
}
