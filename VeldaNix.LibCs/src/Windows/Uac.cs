using System;
using System.Security.Principal;

namespace VeldaNix.LibCs.Windows
{
    /// <summary>
    /// Elevation state of the current user: on Windows its group and token, elsewhere root.
    /// </summary>
    public class Uac
    {
        public bool IsUserInAdminGroup()
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                return Environment.UserName == "root";
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        public bool IsRunAsAdmin()
        {
            return IsUserInAdminGroup();
        }
    }
}
