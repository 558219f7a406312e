/*
 * Reports the running program's version, from the entry assembly or from this library when there
 * is none.
 */
using System.Diagnostics;
using System.Reflection;

namespace VeldaNix.LibCs
{
    /// <summary>
    /// Version of the running program, from its entry assembly.
    /// </summary>
    public static class AppInfo
    {
        private static Assembly Program
        {
            // GetEntryAssembly can return null, for example when the code is loaded from unmanaged
            // code.
            get { return Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly(); }
        }

        public static string Version
        {
            get { return Program.GetName().Version.ToString(3); }
        }

        public static string FullVersion
        {
            // Read from the file's ProductVersion resource, which can carry text beyond the
            // numbers.
            get { return FileVersionInfo.GetVersionInfo(Program.Location).ProductVersion; }
        }
    }
}
