using System;
using System.Threading;
using System.Xml;

namespace VeldaNix.LibCs.Windows
{
    /// <summary>
    /// Looks for newer published versions of a program and of its configuration package. On a
    /// thread of its own it reads the versions file from the address in the setting "UpdateUrl"
    /// (default https://files.readervendor.example/versions/&lt;appName&gt;.xml):
    ///   &lt;any&gt;&lt;versions&gt;&lt;appversion version="1.2"/&gt;&lt;confversion version="1.0.1"/&gt;&lt;/versions&gt;&lt;/any&gt;
    /// (element names in any case), then calls onReady from that thread. When the file can't be
    /// read onReady is never called.
    /// </summary>
    public class AppUpdater
    {
        readonly string appName;
        readonly Action onReady;

        public AppUpdater(string appName, Action onReady)
        {
            this.appName = appName;
            this.onReady = onReady;
            Thread thread = new Thread(Check) { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// The address of the versions file; the packages are published beside it.
        /// </summary>
        public static string VersionsUrl(string appName)
        {
            return AppConfig.ReadSettingString("UpdateUrl", "https://files.readervendor.example/versions/" + appName + ".xml");
        }

        void Check()
        {
            string url = VersionsUrl(appName);
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(url);
                XmlNode versions = doc.DocumentElement["versions"];
                if (versions == null)
                    throw new XmlException("no versions element");
                foreach (XmlNode node in versions.ChildNodes)
                {
                    XmlAttribute version = node.Attributes == null ? null : node.Attributes["version"];
                    if (version == null)
                        continue;
                    if (node.Name.Trim().ToLower() == "appversion")
                        PublishedApplicationVersion = version.Value;
                    if (node.Name.Trim().ToLower() == "confversion")
                        PublishedConfigurationVersion = version.Value;
                }
            }
            catch (Exception e)
            {
                Logger.Debug("No update information from {0}: {1}", url, e.Message);
                return;
            }
            onReady();
        }

        public string PublishedApplicationVersion { get; private set; }

        public string PublishedConfigurationVersion { get; private set; }

        /// <summary>
        /// True when published is a version (1.10 is newer than 1.9) above local (whose build
        /// suffix, as in "1.0.0+abc", is left out), or local is no version.
        /// </summary>
        static bool IsNewer(string published, string local)
        {
            Version p, l;
            if (!Version.TryParse(published ?? "", out p))
                return false;
            return !Version.TryParse((local ?? "").Split('+', '-', ' ')[0], out l) || p > l;
        }

        public bool HasNewApplicationVersion()
        {
            return IsNewer(PublishedApplicationVersion, AppInfo.FullVersion);
        }

        public bool HasNewConfigurationVersion(string localVersion)
        {
            return IsNewer(PublishedConfigurationVersion, localVersion);
        }
    }
}
