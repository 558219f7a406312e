using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace VeldaNix.LibCs
{
    public static class Utils
    {
        /// <summary>
        /// True while the code runs inside a forms designer rather than in the program.
        /// </summary>
        public static bool InDesignMode()
        {
            return LicenseManager.UsageMode == LicenseUsageMode.Designtime;
        }

        public static bool IsValidHex(string text)
        {
            if (text == null)
                return false;
            foreach (char c in text)
                if (!BinConvert.IsHex(c))
                    return false;
            return true;
        }

        public static bool IsValidDec(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            foreach (char c in text)
                if (c < '0' || c > '9')
                    return false;
            return true;
        }
    }

    public static class WinUtils
    {
        /// <summary>
        /// Shows the error and ends the program.
        /// </summary>
        public static void FatalError(string message, string title)
        {
            Logger.Fatal("{0}: {1}", title, message);
            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            Environment.Exit(1);
        }
    }

    public static class AppUtils
    {
        /// <summary>
        /// The folder of the running program.
        /// </summary>
        public static string BaseDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// The program's name, with its version when withVersion is set.
        /// </summary>
        public static string ApplicationTitle(bool withVersion)
        {
            Assembly a = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(a.Location);
            string title = string.IsNullOrEmpty(info.ProductName) ? a.GetName().Name : info.ProductName;
            if (withVersion)
                title += " " + info.ProductVersion;
            return title;
        }
    }
}
