using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MultiConf.Classes;
using VeldaNix.LibCs;

namespace RfidScannerConfig
{
    /// <summary>
    /// The reader's template groups (loaded from the templates file a product names) and the
    /// access to template parameters. Template t (1..4), parameter p (0..15) is register t*16+p;
    /// parameter 0 is the LKL byte that selects the group and value (0 = template off).
    ///
    /// Templates file (plain text, one entry a line, ';' or '#' starts a comment line):
    ///   [group-ident]          starts a template group (ident as Iwm2ControlTemplateContainer knows it)
    ///   display=Shown text     the group's title in the group list
    ///   HH=Shown text          one LKL value of the group (hex byte) and its title, in list order
    ///   [aliases]              following lines are alias=ident (lower case)
    /// </summary>
    public class Iwm2Defines
    {
        public class LKL_VALUE
        {
            public byte value;
            public string display;
        }

        public class TEMPLATE_DEFINE
        {
            public string ident;
            public string display;
            public List<LKL_VALUE> lkl_values = new List<LKL_VALUE>();
        }

        private List<TEMPLATE_DEFINE> templateDefines = new List<TEMPLATE_DEFINE>();

        public Dictionary<string, string> TEMPLATE_ALIASES = new Dictionary<string, string>();

        /// <summary>
        /// The secure element entry of template t is SAM register 0x80000000 + t.
        /// </summary>
        private const uint SecureElementBase = 0x80000000;

        public Iwm2Defines()
        {
        }

        public bool LoadFromFile(string path, out string ErrorMsg)
        {
            templateDefines.Clear();
            TEMPLATE_ALIASES.Clear();

            string[] lines;
            try
            {
                lines = File.ReadAllLines(path);
            }
            catch (Exception e)
            {
                ErrorMsg = string.Format(T._("Failed to read the templates file {0}: {1}"), path, e.Message);
                return false;
            }

            TEMPLATE_DEFINE current = null;
            bool inAliases = false;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                    continue;

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string section = line.Substring(1, line.Length - 2).Trim().ToLower();
                    inAliases = (section == "aliases");
                    current = null;
                    if (!inAliases)
                    {
                        current = new TEMPLATE_DEFINE { ident = section, display = section };
                        templateDefines.Add(current);
                    }
                    continue;
                }

                int eq = line.IndexOf('=');
                if (eq <= 0 || (current == null && !inAliases))
                {
                    ErrorMsg = string.Format(T._("Templates file {0}, line {1}: syntax error"), path, i + 1);
                    return false;
                }
                string key = line.Substring(0, eq).Trim();
                string value = line.Substring(eq + 1).Trim();

                if (inAliases)
                {
                    TEMPLATE_ALIASES[key.ToLower()] = value.ToLower();
                }
                else if (key.ToLower() == "display")
                {
                    current.display = value;
                }
                else
                {
                    byte[] lkl = BinConvert.ParseHex(key);
                    if (lkl == null || lkl.Length != 1)
                    {
                        ErrorMsg = string.Format(T._("Templates file {0}, line {1}: bad LKL value {2}"), path, i + 1, key);
                        return false;
                    }
                    current.lkl_values.Add(new LKL_VALUE { value = lkl[0], display = value });
                }
            }

            ErrorMsg = null;
            return true;
        }

        public List<TEMPLATE_DEFINE> TemplateDefines()
        {
            return templateDefines;
        }

        public TEMPLATE_DEFINE Template(int index)
        {
            return templateDefines[index];
        }

        private static uint Address(byte template, byte param)
        {
            return (uint)(template * 16 + (param & 0x0F));
        }

        /// <summary>
        /// The parameter's value, or null when it is unset (never written, or erased with no
        /// default). The type (template group) does not change the layout.
        /// </summary>
        public byte[] TemplateGet(Registers registers, byte template, byte param, string type)
        {
            byte[] value = registers[Address(template, param)].Value;
            if (value == null || value.Length == 0)
                return null;
            return value;
        }

        public byte TemplateGetByte(Registers registers, byte template, byte param, string type)
        {
            byte[] value = TemplateGet(registers, template, param, type);
            return (value != null) ? value[0] : (byte)0;
        }

        public string TemplateGetString(Registers registers, byte template, byte param, string type)
        {
            byte[] value = TemplateGet(registers, template, param, type);
            return (value != null) ? Encoding.ASCII.GetString(value) : "";
        }

        public void TemplateSet(Registers registers, byte template, byte param, byte value)
        {
            TemplateSet(registers, template, param, new byte[] { value });
        }

        /// <summary>
        /// A null or empty value clears the parameter.
        /// </summary>
        public void TemplateSet(Registers registers, byte template, byte param, byte[] value)
        {
            if (value == null || value.Length == 0)
            {
                TemplateClear(registers, template, param);
                return;
            }
            registers[Address(template, param)].DoWriteValue(value);
        }

        public void TemplateSetString(Registers registers, byte template, byte param, string value)
        {
            TemplateSet(registers, template, param, string.IsNullOrEmpty(value) ? null : Encoding.ASCII.GetBytes(value));
        }

        /// <summary>
        /// The parameter is erased in the reader (the reader's default applies).
        /// </summary>
        public void TemplateClear(Registers registers, byte template, byte param)
        {
            Register register = registers[Address(template, param)];
            if (register.WriteState != Register.RegisterWriteState.Protect)
                register.DoEraseToDefault();
        }

        public byte[] TemplateGetSecureElementKey(Registers registers, byte template)
        {
            Register register = registers[SecureElementBase + template];
            return (register.WriteState == Register.RegisterWriteState.WriteValue) ? register.Value : null;
        }

        public void TemplateSetSecureElementKey(Registers registers, byte template, byte[] key)
        {
            registers[SecureElementBase + template].DoWriteValue(key);
        }

        /// <summary>
        /// The entry is cleared in the secure element when it held a key; an entry never set stays
        /// untouched.
        /// </summary>
        public void TemplateRemoveSecureElementKey(Registers registers, byte template)
        {
            Register register = registers[SecureElementBase + template];
            if (register.WriteState == Register.RegisterWriteState.WriteValue)
                register.DoEraseToDefault();
        }

        /// <summary>
        /// Prefix bytes as editable text: printable ASCII as is, '\' as "\\", any other byte as
        /// "\xHH". At most maxBytes bytes are shown.
        /// </summary>
        public string ToFormatString(byte[] data, int maxBytes)
        {
            if (data == null)
                return "";
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < data.Length && i < maxBytes; i++)
            {
                byte b = data[i];
                if (b == '\\')
                    sb.Append("\\\\");
                else if (b >= 0x20 && b < 0x7F)
                    sb.Append((char)b);
                else
                    sb.Append("\\x" + BinConvert.ToHex(b));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The inverse of ToFormatString, cut to maxBytes; an empty text gives null. A '\' that
        /// starts no escape is taken as is.
        /// </summary>
        public byte[] FromFormatString(string text, int maxBytes)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            List<byte> result = new List<byte>();
            for (int i = 0; i < text.Length && result.Count < maxBytes; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length && text[i + 1] == '\\')
                {
                    result.Add((byte)'\\');
                    i++;
                }
                else if (c == '\\' && i + 3 < text.Length && (text[i + 1] == 'x' || text[i + 1] == 'X')
                    && BinConvert.IsHex(text[i + 2]) && BinConvert.IsHex(text[i + 3]))
                {
                    result.Add(BinConvert.HexToByte(text.Substring(i + 2, 2)));
                    i += 3;
                }
                else
                {
                    result.Add((byte)c);
                }
            }
            return result.ToArray();
        }
    }
}
