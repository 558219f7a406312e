using MultiConf.Forms;
using System;
using System.Xml;
using System.Windows.Forms;

namespace MultiConf.Classes
{
    /// <summary>
    /// Clase para buscar posibles actualizaciones del programa.
    /// </summary>
    public class ProgramUpdate
    {
        private string url = "";
        private string lastError = "";
        /// <summary>
        /// Static, so it is shared by every instance. Once one search has parsed the file, later
        /// calls on any instance return at once. It is set only after a successful parse, so a
        /// failed load lets a later call try again.
        /// </summary>
        private static Boolean searchDone = false;
        private bool isThereProgramUpdate = false;
        private bool isThereConfigurationUpdate = false;
        private System.Version currentAppVersion;
        public System.Version currentConfigurationVersion;
        private System.Version newAppVersion;
        private System.Version newConfigurationVersion;
        private MainForm.CanShowUpdateScreenDelegate canShowUpdateScreenDelegate;
        bool showUpdateConfigurationForm;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="UrlConfiguration">
        /// URL del fichero de versiones.
        /// Si se borra o se deja en blanco, no realizará la búsqueda de actualizaciones.
        /// </param>
        public ProgramUpdate(string UrlConfiguration, string AppVersion, string ConfigurationVersion, MainForm.CanShowUpdateScreenDelegate CanShowUpdateScreenDelegate)
        {
            url = UrlConfiguration;
            currentAppVersion = new Version(AppVersion);
            currentConfigurationVersion = new Version(ConfigurationVersion);
            this.canShowUpdateScreenDelegate = CanShowUpdateScreenDelegate;
        }

        #region "Methods"

        /// <summary>
        /// Obtiene la última versión del programa y la última versión de la configuración.
        /// Compara con las versiones actuales y, si hay actualizaciones informa de que se deben descargar.
        /// </summary>
        public void getUpdateInformation(Object toolStrip)
        {
            // Skips the toolbar update too, so a repeated call never changes the link again.
            if (searchDone)
            {
                return;
            }
            XmlDocument xmlDoc = new XmlDocument();
            Version availableAppVersion = null;
            Version availableConfVersion = null;
            try
            {
                // An empty or unreachable URL makes Load throw. The message is kept in LastError
                // and the toolbar stays untouched.
                xmlDoc.Load(url);
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                return;
            }
            // Looks up the first child element named exactly "versions" under the root element. If
            // it is absent or empty, nothing is shown and searchDone stays false.
            XmlNode versionsNode = xmlDoc.DocumentElement["versions"];
            if (versionsNode != null && versionsNode.HasChildNodes)
            {
                foreach (XmlNode childNode in versionsNode.ChildNodes)
                {
                    // Child names are trimmed and lowercased, so "AppVersion" and "appVersion"
                    // both match.
                    string nodeName = childNode.Name.Trim().ToLower();
                    if(nodeName == "appversion" && childNode.Attributes["version"] != null)
                    {
                        // Version compares numerically, part by part, so 1.10 counts as newer than
                        // 1.9, unlike a string comparison.
                        availableAppVersion = new Version(childNode.Attributes["version"].Value);
                        if (currentAppVersion < availableAppVersion)
                        {
                            isThereProgramUpdate = true;
                            // If several appversion nodes are newer than the current version, the
                            // last one read is kept, not the highest.
                            newAppVersion = availableAppVersion;
                        }
                    }
                    if (nodeName == "confversion" && childNode.Attributes["version"] != null)
                    {
                        availableConfVersion = new Version(childNode.Attributes["version"].Value);
                        if(currentConfigurationVersion < availableConfVersion)
                        {
                            isThereConfigurationUpdate = true;
                            newConfigurationVersion = availableConfVersion;
                        }
                    }
                }
                searchDone = true;
                // The toolbar is passed as Object and must be a ToolStrip, because it is cast to
                // Control here and to ToolStrip below.
                ShowUpdateInformation((Control)toolStrip);
            }
            else
            {
                lastError = Translations.MalformedXMLFile;
            }
        }

        public void ShowUpdateInformation(Control toolStrip)
        {
            // Every change to the toolbar goes through Invoke because the search may run off the
            // UI thread. Invoke blocks until the UI thread has run the delegate.
            ToolStrip ts = (ToolStrip)toolStrip;
            if(IsThereProgramUpdate || IsThereConfigurationUpdate)
            {
                toolStrip.Invoke((MethodInvoker)delegate
                {
                    ToolStripItem tsi = ts.Items["linkUpdate"];
                    tsi.Visible = true;
                    tsi.Enabled = true;
                });
            }
            // The data package is offered only when there is a data update and no program update.
            if(!IsThereProgramUpdate && IsThereConfigurationUpdate)
            {
                if (showUpdateConfigurationForm)
                {
                    if (newConfigurationVersion != null)
                    {
                        // For example, version 3.2 gives "confMultiConf-3.2.zip".
                        String configurationFile = "confMultiConf-" + NewConfigurationVersion.ToString() + ".zip";
                        canShowUpdateScreenDelegate(true, configurationFile);
                    }
                }
            }
            // This text and the one set below go into the same link. When both updates exist, the
            // data text is written last, after the program text and "also".
            if (IsThereProgramUpdate)
            {
                toolStrip.Invoke((MethodInvoker)delegate
                {
                    ts.Items["linkUpdate"].Text = Translations.UpdatedProgramVersion;
                });
            }
            if (IsThereConfigurationUpdate)
            {
                String also = "";
                if (IsThereProgramUpdate)
                {
                    also = Translations.UpdatedProgramVersion + Translations.Also + " ";
                }

                toolStrip.Invoke((MethodInvoker)delegate
                {
                    ts.Items["linkUpdate"].Text = also + Translations.UpdateDataVersion;
                });
            }
        }
        #endregion
        #region "Properties"

        /// <summary>
        /// Última versión del programa.
        /// </summary>
        public Version NewAppVersion
        {
            get => newAppVersion;
            private set
            {
            }
        }

        /// <summary>
        /// Última versión de la configuración.
        /// </summary>
        public Version NewConfigurationVersion
        {
            get => newConfigurationVersion;
            private set
            {
            }
        }

        /// <summary>
        /// Devuelve el último error
        /// </summary>
        public string LastError
        {
            get => lastError;
            private set
            {
            }
        }

        /// <summary>
        /// Informa si hay actualización disponible del programa.
        /// </summary>
        public bool IsThereProgramUpdate
        {
            get => isThereProgramUpdate;
            private set
            {
            }
        }
        
        /// <summary>
        /// Informa si hay actualización disponible de la configuración.
        /// </summary>
        public bool IsThereConfigurationUpdate
        {
            get => isThereConfigurationUpdate;
            private set
            {
            }
        }

        #endregion
    }
}
