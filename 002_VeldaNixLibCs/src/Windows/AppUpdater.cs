using System;

namespace VeldaNix.LibCs.Windows
{
    /// <summary>
    /// Looks for newer published versions of a program and of its configuration package, and
    /// calls onReady once it knows them. No update source is set up yet, so it stays quiet:
    /// onReady is never called.
    /// </summary>
    public class AppUpdater
    {
        readonly string appName;
        readonly Action onReady;

        public AppUpdater(string appName, Action onReady)
        {
            this.appName = appName;
            this.onReady = onReady;
        }

        public string PublishedApplicationVersion
        {
            get { throw new NotImplementedException(); }
        }

        public string PublishedConfigurationVersion
        {
            get { throw new NotImplementedException(); }
        }

        public bool HasNewApplicationVersion()
        {
            throw new NotImplementedException();
        }

        public bool HasNewConfigurationVersion(string localVersion)
        {
            throw new NotImplementedException();
        }
    }
}
