/*
 * Keeps the program's settings in a per-user INI file. Every read opens and parses the file again,
 * and every write opens it, changes one line and saves the whole file, so no state is kept between
 * calls. The typed helpers store ints and bools as text in [settings]. Window geometry goes in
 * [forms], one "x,y,w,h,state" entry per form name. A failed save is logged and the change is
 * lost.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace VeldaNix.LibCs.Windows
{
    /// <summary>
    /// The program's settings, kept in a per-user INI file:
    /// ApplicationData/&lt;product&gt;/settings.ini. Plain settings go in section [settings].
    /// </summary>
    public static class AppConfig
    {
        const string SettingsSection = "settings";

        static string FileName
        {
            get
            {
                // Worked out again on every access from the user's ApplicationData folder and
                // Application.ProductName.
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName);
                return Path.Combine(dir, "settings.ini");
            }
        }

        static IniFile Open()
        {
            // Loads from disk each time; a missing file gives an empty IniFile, so reads return
            // their defaults.
            return new IniFile(FileName);
        }

        public static string ReadSectionSettingString(string section, string key, string defaultValue)
        {
            // A project without a file name has no entry.
            if (key == null)
                return defaultValue;
            return Open().ReadString(section, key, defaultValue);
        }

        public static void WriteSectionSettingString(string section, string key, string value)
        {
            if (key == null)
                return;
            IniFile ini = Open();
            ini.WriteString(section, key, value);
            try
            {
                // The save writes every section back. If it fails, only a warning is logged, and
                // the new value is gone because the IniFile isn't kept.
                ini.SaveEx();
            }
            catch (Exception e)
            {
                Logger.Warning("Can't write the settings file {0}: {1}", FileName, e.Message);
            }
        }

        public static string ReadSettingString(string key, string defaultValue)
        {
            return ReadSectionSettingString(SettingsSection, key, defaultValue);
        }

        public static void WriteSettingString(string key, string value)
        {
            WriteSectionSettingString(SettingsSection, key, value);
        }

        public static int ReadSettingInt(string key, int defaultValue)
        {
            int value;
            // A missing key gives null, which TryParse rejects just like a non-number, so both
            // return defaultValue.
            if (int.TryParse(ReadSettingString(key, null), out value))
                return value;
            return defaultValue;
        }

        public static void WriteSettingInt(string key, int value)
        {
            WriteSettingString(key, value.ToString());
        }

        public static bool ReadSettingBool(string key, bool defaultValue)
        {
            string s = ReadSettingString(key, null);
            // Only a missing key gives defaultValue; any stored text, even empty, is passed to
            // StrUtils.ReadBoolean.
            if (s == null)
                return defaultValue;
            return StrUtils.ReadBoolean(s);
        }

        public static void WriteSettingBool(string key, bool value)
        {
            WriteSettingString(key, value ? "1" : "0");
        }

        /// <summary>
        /// Puts the form back where and how large it was when SaveFormAspect last ran.
        /// </summary>
        public static void LoadFormAspect(Form form)
        {
            // A missing entry splits into a single empty piece and fails the length check, so the
            // form is left as it is.
            string[] v = ReadSectionSettingString("forms", form.Name, "").Split(',');
            int x, y, w, h, state;
            if (v.Length != 5 || !int.TryParse(v[0], out x) || !int.TryParse(v[1], out y) || !int.TryParse(v[2], out w)
                || !int.TryParse(v[3], out h) || !int.TryParse(v[4], out state))
                return;
            // Manual start position stops the form's default placement from overriding these
            // bounds. For "10,20,800,600,2", the bounds become 800x600 at (10,20) and the form is
            // maximized, since 2 is Maximized.
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = new Rectangle(x, y, w, h);
            // Only Maximized is applied, so a form saved while minimized comes back in the normal
            // state.
            if ((FormWindowState)state == FormWindowState.Maximized)
                form.WindowState = FormWindowState.Maximized;
        }

        public static void SaveFormAspect(Form form)
        {
            // When the form is maximized or minimized, RestoreBounds gives its normal size and
            // place, so that is what gets saved rather than the full-screen or minimized box.
            Rectangle r = (form.WindowState == FormWindowState.Normal) ? form.Bounds : form.RestoreBounds;
            WriteSectionSettingString("forms", form.Name, string.Format("{0},{1},{2},{3},{4}", r.X, r.Y, r.Width, r.Height, (int)form.WindowState));
        }
    }
}
