/*
 * Runs the main editing window. It creates, opens, saves and closes one project file at a time,
 * shows that project's configuration as a tree with editor controls for the selected node, and
 * launches the reader, card and template-testing dialogs. The projectFile field is the shared
 * state: null means no project is open. Most actions end by calling ProjectWatcher, which
 * refreshes the title, menus, toolbar and register window unless suspendWatcher is set.
 * CloseProjectFile has to succeed before another project is created or opened. A background thread
 * started when the form is first shown reports configuration updates back through a delegate that
 * is re-posted onto the UI thread.
 */
using MarkdownSharp;
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Button = System.Windows.Forms.Button;

namespace MultiConf
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Set from the constructor argument; when true, MainFormShown opens the register window
        /// right after the splash.
        /// </summary>
        private bool ShowRegisters = false;
        /// <summary>
        /// Both flags are stored before InitializeComponent. MainFormShown reads them later, after
        /// construction has finished. The main configuration is loaded before any project is opened
        /// because every ProjectFile is built from it. When a file name is given it is opened here,
        /// and the result is kept in initialProjectOpen so that MainFormShown skips the welcome
        /// screen after a successful load.
        /// </summary>
        public MainForm(String ProjectFileName = null, bool ShowSplash = true, bool ShowRegisters = false)
        {
            this.ShowSplash = ShowSplash;
            this.ShowRegisters = ShowRegisters;

            InitializeComponent();
            AppConfig.LoadFormAspect(this);

            showRegistersForm = new Forms.ShowRegistersForm();

            FileVersionInfo currentFileVersionInfo = FileVersionInfo.GetVersionInfo(AppDomain.CurrentDomain.FriendlyName);
            this.FormTitle = currentFileVersionInfo.CompanyName + " " + currentFileVersionInfo.FileDescription + " " + currentFileVersionInfo.FileVersion;
            this.Text = FormTitle;

            // The recent-file list is rendered under miRecent. OnRecentFileClick uses the clicked
            // item's Text as the path to open.
            appMRU = new AppMRU(miRecent, System.Windows.Forms.Application.ProductName, OnRecentFileClick, OnClearRecentFilesClick);

            mainConfiguration = new MainConfiguration();
            // Kept as a string so it can be handed to the update checker in MainFormShown.
            configurationVersion = mainConfiguration.ConfigurationVersion;

            if (!String.IsNullOrEmpty(ProjectFileName))
            {
                // appel de la fonction de chargement
                initialProjectOpen = OpenProjectFile(ProjectFileName);
            }

            // Brings the title and the command enablement in line with whatever state the optional
            // open left behind.
            ProjectWatcher();
        }

        private void MainFormShown(object sender, EventArgs e)
        {
            // The update link starts hidden and disabled, so LinkUpdateClick does nothing until
            // something enables it again.
            toolStrip1.Items["linkUpdate"].Enabled = false;
            toolStrip1.Items["linkUpdate"].Visible = false;

            if(ShowSplash)
            {
                // The splash is modal and shown under a shade, so the update check and the welcome
                // screen only start once it is dismissed.
                ShadowForm.Shade(this);
                VeldaNixApplication.SplashForm splash = new VeldaNixApplication.SplashForm();
                splash.ShowDialog(this);
                ShadowForm.Unshade();
            }

            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(@Assembly.GetExecutingAssembly().Location);
            canShowUpdateScreenDelegate = new CanShowUpdateScreenDelegate(this.CanShowUpdateConfigurationScreen);
            prgUpdate = new Classes.ProgramUpdate(@"https://files.readervendor.example/versions/multiconf.xml", fileVersionInfo.ProductVersion, configurationVersion, canShowUpdateScreenDelegate);
            // The update check runs on its own thread and receives toolStrip1 as its argument. Its
            // answer comes back through canShowUpdateScreenDelegate, whose target re-posts itself
            // to the UI thread.
            ThreadUpdate = new Thread(new ParameterizedThreadStart(prgUpdate.getUpdateInformation));
            ThreadUpdate.Start(toolStrip1);

            if (this.ShowRegisters) this.showRegistersForm.Show();

            // The welcome screen appears only when no project was loaded from the command line.
            if (UseWelcome && !initialProjectOpen)
            {
                WelcomeScreen();
            }
        }
        /* Manage update configuration screen */
        private bool UseWelcome = true;
        private bool ShowSplash = true;
        /// <summary>
        /// Copied from the main configuration in the constructor and sent to the update checker.
        /// </summary>
        private string configurationVersion = "";
        private Classes.HiddenNode hiddenNode = new Classes.HiddenNode();
        /// <summary>
        /// Callback signature for the update checker. The string it carries is stored as
        /// newConfigurationFile and later passed to UpdateConfigurationForm.
        /// </summary>
        public delegate void CanShowUpdateScreenDelegate(bool canShow, string newVersion);
        /// <summary>
        /// Called at the end of every successful ShowProject, so the offer appears when a project
        /// is displayed, not at the moment the update thread answers. Cancel leaves
        /// canShowUpdateScreen set, so the offer comes back the next time a project is shown. Abort
        /// stores a persistent opt-out. OK validates and closes the form, which still goes through
        /// MainFormFormClosing and its unsaved-changes prompt.
        /// </summary>
        public void ShowUpdateConfigurationScreen()
        {
            bool doNotAskAgain = AppUtils.ReadSettingBool("DoNotAskAgainForConfigurationUpdate", false);
            if (this.canShowUpdateScreen && !doNotAskAgain)
            {
                Forms.UpdateConfigurationForm UpdateConfigurationForm = new Forms.UpdateConfigurationForm(this.newConfigurationFile);
                switch (UpdateConfigurationForm.ShowDialog(this))
                {
                    case DialogResult.OK:
                        MessageBox.Show(this, Translations.ConfigurationUpdateProgramRelaunch, Translations.ApplicationIsGoingToClose);
                        this.ValidateFormContent();
                        this.Close();
                        break;
                    case DialogResult.Cancel:
                        break;
                    case DialogResult.Abort:
                        // Don't ask again
                        AppUtils.WriteSettingBool("DoNotAskAgainForConfigurationUpdate", true);
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// The first call arrives on the update thread, where InvokeRequired is true. The method
        /// re-posts itself with BeginInvoke and returns, so both fields are only ever written on
        /// the UI thread, the same thread that reads them.
        /// </summary>
        public void CanShowUpdateConfigurationScreen(bool canShow, string configurationFile)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new CanShowUpdateScreenDelegate(this.CanShowUpdateConfigurationScreen), new object[] { canShow, configurationFile });
                return;
            }
            this.canShowUpdateScreen = canShow;
            this.newConfigurationFile = configurationFile;
        }
        /* managing welcome screen */
        private void WelcomeScreen()
        {
            // Drops the current project without any prompt because SilentDiscard is true; callers
            // that must ask first, such as goToWelcome, close the project themselves beforehand.
            // The loop repeats until a project is created or opened, or until the user chooses
            // Cancel in the Retry/Cancel box. The dialog's Filename is either the marker ":new",
            // the marker ":open", or otherwise a recent file path.
            CloseProjectFile(true);
            while (true)
            {
                Forms.WelcomeForm dlg = new Forms.WelcomeForm();
                ShadowForm.Shade(this);
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    Logger.Trace("Welcome:Cancel");
                    ShadowForm.Unshade();
                    if (MessageBox.Show(this, Translations.ProjectFileRequired, Translations.NoActiveProjectFile, MessageBoxButtons.RetryCancel, MessageBoxIcon.Hand) == DialogResult.Cancel)
                    {
                        // Application.Exit does not return control to the welcome dialog; the
                        // break leaves the loop so the caller can finish while the application
                        // shuts down.
                        Application.Exit();
                        break;
                    }
                    continue;
                }
                ShadowForm.Unshade();
                Logger.Trace("Welcome:OK");
                string ChosenProjectFileName = dlg.Filename;

                if (ChosenProjectFileName == ":new")
                {
                    Logger.Trace("Welcome:Create new project file");
                    // The loop ends here only when the project is created.
                    if (CreateNewProject())
                    {
                        break;
                    }
                    continue;
                }
                else if (ChosenProjectFileName == ":open")
                {
                    Logger.Trace("Welcome:Open a project file");
                    ShadowForm.Shade(this);
                    // Cancelling the file dialog brings the welcome form back instead of offering
                    // to exit.
                    if (openFileDialog1.ShowDialog(this) != DialogResult.OK)
                    {
                        ShadowForm.Unshade();
                        continue;
                    }
                    ShadowForm.Unshade();
                    ChosenProjectFileName = openFileDialog1.FileName;
                    Logger.Trace("Welcome:Filename set to " + ChosenProjectFileName);
                }
                else
                {
                    Logger.Trace("Welcome:Open a recent project file");
                }

                // On failure, OpenProjectFile has already shown the error and removed the path
                // from the recent list, so the loop just shows the welcome form again.
                if (OpenProjectFile(ChosenProjectFileName))
                {
                    break;
                }
            }
        }
        /// <summary>
        /// The focused editor is validated first so its pending value is accounted for before
        /// CloseProjectFile decides whether to ask about unsaved changes. If the user cancels that
        /// prompt, the current project stays open and the welcome screen is not shown.
        /// </summary>
        private void goToWelcome()
        {
            this.ValidateFormContent();
            if (CloseProjectFile(false))
            {
                this.WelcomeScreen();
            }
        }
        private void WelcomeToolStripMenuItemClick(object sender, EventArgs e)
        {
            this.goToWelcome();
        }
        /* management of closing the form */
        private void MainFormFormClosing(object sender, FormClosingEventArgs e)
        {
            // Watcher refreshes are suspended while the window aspect is saved and the project is
            // closed. If the close is refused, through Cancel or a failed save, the close is
            // cancelled, the suspension is lifted and the menus are refreshed.
            this.suspendWatcher = true;
            AppConfig.SaveFormAspect(this);
            bool terminateOk = CloseProjectFile(false);
            if (!terminateOk)
            {
                e.Cancel = true;
                this.suspendWatcher = false;
                ProjectWatcher();
            }
        }
        /* Management of opening and closing project file */
        private bool CloseProjectFile(bool SilentDiscard)
        {
            // Returns true when there is no project, or when its changes were saved or discarded.
            // False tells the caller to keep the current project. Without SilentDiscard an updated
            // project triggers a Yes/No/Cancel prompt whose default button is No. Yes saves,
            // possibly through the Save dialog for an untitled project, and a cancelled or failed
            // save aborts the close. Cancel, or closing the box, falls to default and also aborts.
            if (projectFile != null)
            {
                Logger.Debug("Close project file");
                if (projectFile.IsUpdated)
                {
                    Logger.Debug("Project content has been updated");

                    if (!SilentDiscard)
                    {
                        Logger.Debug("Ask confirmation");

                        switch (MessageBox.Show(this, Translations.UnSavedChangesQuestion, Translations.SaveChanges, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
                        {
                            case DialogResult.Yes:
                                {
                                    Logger.Debug("Save the changes");
                                    if (!SaveProjectFile())
                                    {
                                        Logger.Debug("Failed to save the project");
                                        return false;
                                    }
                                    break;
                                }
                            case DialogResult.No:
                                {
                                    Logger.Debug("Discard the changes");
                                    break;
                                }
                            default:
                                {
                                    Logger.Debug("Keep the changes, cancel the closing");
                                    return false;
                                }
                        }
                    }
                }

                Logger.Debug("Cleaning project file");
                // The field is nulled before the view is cleared. The single ProjectWatcher call
                // after clearing then sees no project and disables every project command.
                projectFile = null;
                suspendWatcher = true;
                ClearProjectView();
                suspendWatcher = false;
                ProjectWatcher();
            }

            return true;
        }
        private bool CreateNewProject()
        {
            // Returns false only when the product dialog is cancelled. A product that cannot be
            // set, or a project that cannot be displayed, goes to WinUtils.FatalError instead.
            ShadowForm.Shade(this);
            CreateProjectForm dlg = new CreateProjectForm(mainConfiguration);
            if (dlg.ShowDialog(this) != DialogResult.OK)
            {
                ShadowForm.Unshade();
                return false;
            }

            suspendWatcher = true;
            // The new project receives ProjectWatcher as a constructor callback, just as projects
            // opened from file do.
            projectFile = new Classes.ProjectFile(mainConfiguration, ProjectWatcher);
            if (!projectFile.SetProduct(dlg.ProductID))
            {
                WinUtils.FatalError(string.Format(Translations.ProductNotSupported, dlg.ProductID), Translations.FailedInstanciateEmptyProject);
            }
            if (!ShowProject(out string msg))
            {
                WinUtils.FatalError(msg, Translations.FailedDisplayEmptyProject);
            }

            ShadowForm.Unshade();
            suspendWatcher = false;
            ProjectWatcher();

            // A new project starts in edit mode. Assigning Checked also raises CheckedChanged when
            // the value changes, and that handler calls changeEditMode as well.
            miEdit.Checked = true;
            changeEditMode();

            return true;
        }
        private bool OpenProject()
        {
            // The shade covers only the file dialog; the file is loaded after it is removed.
            // Returns false when the dialog is cancelled.
            ShadowForm.Shade(this);

            if (openFileDialog1.ShowDialog(this) != DialogResult.OK)
            {
                ShadowForm.Unshade();
                return false;
            }

            string filename = openFileDialog1.FileName;
            ShadowForm.Unshade();

            return OpenProjectFile(filename);
        }

        private bool OpenProjectFile(string projectFileName)
        {
            // A fresh ProjectFile replaces the field before loading. Both failure paths reset the
            // cursor, show the message and remove the path from the recent list so a broken entry
            // is not offered again. Only a fully displayed project is added to the recent list.
            Cursor.Current = Cursors.WaitCursor;
            Logger.Trace("Opening project file " + projectFileName);

            projectFile = new Classes.ProjectFile(mainConfiguration, ProjectWatcher);

            string msg;
            if (!projectFile.LoadFromFile(projectFileName, out msg))
            {
                Logger.Trace("Failed to load the project file");
                Cursor.Current = Cursors.Default;
                MessageBox.Show(this, msg, Translations.FailedToLoadProjectFile, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                appMRU.RemoveRecentFile(projectFileName);
                return false;
            }

            if (!ShowProject(out msg))
            {
                Logger.Trace("Failed to display the project file");
                Cursor.Current = Cursors.Default;
                MessageBox.Show(this, msg, Translations.FailedToLoadProjectFile, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                appMRU.RemoveRecentFile(projectFileName);
                return false;
            }

            appMRU.AddRecentFile(projectFileName);

            ProjectWatcher();
            Cursor.Current = Cursors.Default;

            return true;
        }

        private bool SaveProjectFile()
        {
            // The parameterless form picks the target path. An untitled project, whose FileName is
            // empty, asks for a path with the Save dialog, and cancelling returns false.
            // CloseProjectFile treats that false as a refusal to close. A titled project passes
            // null so that the overload reuses FileName.
            if (projectFile == null)
            {
                WinUtils.FatalError(Translations.MiWriteCardClickCalledCithoutProject, "Internal error");
            }

            if (String.IsNullOrEmpty(projectFile.FileName))
            {
                if (this.saveFileDialog1.ShowDialog(this) != DialogResult.OK)
                {
                    return false;
                }

                return SaveProjectFile(this.saveFileDialog1.FileName);
            }
            else
            {
                return SaveProjectFile(null);
            }
        }
        private bool SaveProjectFile(string filename)
        {
            // Resolves a null or empty filename to the project's own FileName. For example,
            // SaveProjectFile(null) on a project loaded from C:\a.multiconf saves back to that
            // path. On failure the error is shown here and false is returned. On success the state
            // is refreshed and the path is recorded as recent.
            if (projectFile == null)
            {
                WinUtils.FatalError(Translations.SaveProjectFileCalledWithoutProject, "Internal error");
            }

            if (String.IsNullOrEmpty(filename))
            {
                if (String.IsNullOrEmpty(projectFile.FileName))
                {
                    WinUtils.FatalError(Translations.SaveProjectFileCalledWithoutProject, "Internal error");
                }

                filename = projectFile.FileName;
            }

            if (!projectFile.SaveToFile(filename, out string msg))
            {
                MessageBox.Show(this, msg, Translations.FailedToSaveProjectFile, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            ProjectWatcher();
            appMRU.AddRecentFile(filename);

            return true;
        }
        /* manage buttons for clicking on dialog box in the menus or the toolbar */
        private void newProject()
        {
            // Validates first so the close prompt sees committed values. It creates a project only
            // after the old one closed. If creation is cancelled, no project remains, so the
            // welcome screen is shown when UseWelcome is set.
            ValidateFormContent();
            if (CloseProjectFile(false))
            {
                if (!CreateNewProject())
                {
                    if (UseWelcome) WelcomeScreen();
                }
            }
        }
        private void miNewClick(object sender, EventArgs e)
        {
            newProject();
        }
        private void OpenProjectFromMenu()
        {
            // Shared by the File menu and the toolbar. A cancelled or failed open leaves no
            // project open, which is why the welcome screen follows.
            if (CloseProjectFile(false))
            {
                if (!OpenProject())
                {
                    if (UseWelcome) WelcomeScreen();
                }
            }
        }
        private void miOpenClick(object sender, EventArgs e)
        {
            OpenProjectFromMenu();
        }
        private void OnRecentFileClick(Object obj, EventArgs evt)
        {
            if (CloseProjectFile(false))
            {
                // The recent entry's display text is the path that gets opened.
                string fname = (obj as ToolStripItem).Text;

                if (!OpenProjectFile(fname))
                {
                    if (UseWelcome) WelcomeScreen();
                }
            }
        }
        private void OnClearRecentFilesClick(Object sender, EventArgs e)
        {
            miSaveAs.Enabled = true;
            miSaveAs.Visible = true;
            toolStripBtnSaveAs.Enabled = true;
            toolStripBtnSaveAs.Visible = true;
        }
        private void SaveProjectFromMenu()
        {
            // Validates the focused editor so its value is part of what is saved. The result of
            // SaveProjectFile is not checked because that method reports its own errors;
            // ProjectWatcher then updates the title and the Save buttons.
            ValidateFormContent();
            Cursor.Current = Cursors.WaitCursor;
            SaveProjectFile();
            ProjectWatcher();
            Cursor.Current = Cursors.Default;
        }
        private void miSaveClick(object sender, EventArgs e)
        {
            SaveProjectFromMenu();
        }
        private void saveAsProject()
        {
            // Always asks for a path, even for a titled project. ProjectWatcher runs whether or
            // not the dialog was confirmed.
            if (this.saveFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                Cursor.Current = Cursors.WaitCursor;
                if (SaveProjectFile(this.saveFileDialog1.FileName))
                {
                    miSave.Enabled = true;
                    toolStripBtnSave.Enabled = miSave.Enabled;
                }
                Cursor.Current = Cursors.Default;
            }
            ProjectWatcher();
        }
        private void miSaveAsClick(object sender, EventArgs e)
        {
            saveAsProject();
        }
        private void openOptions()
        {
            // Nothing changes unless the preferences dialog returns OK.
            Forms.PreferencesForm dlg = new Forms.PreferencesForm();
            ShadowForm.Shade(this);
            if (dlg.ShowDialog(this) != DialogResult.OK)
            {
                ShadowForm.Unshade();
                return;
            }

            ShadowForm.Unshade();

            // Change language
            if(dlg.needToChangeLanguage)
            {
                // Only the codes "en" and "fr" are applied to this open form at run time; any
                // other code leaves the form as it is. The message tells the user the remaining
                // changes need a restart.
                Program.SetLanguage();
                if (Classes.Preferences.GetProgramLanguage() == "en")
                {
                    Classes.RuntimeLocalizer.ChangeCulture(this, "en");
                }
                else if (Classes.Preferences.GetProgramLanguage() == "fr")
                {
                    Classes.RuntimeLocalizer.ChangeCulture(this, "fr");
                }

                MessageBox.Show(this, Translations.ChangesAppliedAfterRestart, "MultiConf");
                
            }
        }
        private void OptionsToolStripMenuItemClick(object sender, EventArgs e)
        {
            openOptions();
        }
        private void miExitClick(object sender, EventArgs e)
        {
            this.ValidateFormContent();
            Close();
        }
        /* Management of reader writing */
        private void writeConfigurationIntoReader()
        {
            // Commits the focused editor before writing to the reader.
            ValidateFormContent();

            Forms.SelectReaderForm dlg = new Forms.SelectReaderForm();
            // The last connection is remembered per project file, in the "Connections" section, as
            // "<mode text>" or "<mode text>|<device>". For example, a value "X|COM3" preselects
            // mode X and device COM3, while a value without '|' preselects only the mode.
            String lastReaderUse = AppUtils.ReadSectionSettingString("Connections", projectFile.FileName, "");
            if(!String.IsNullOrEmpty(lastReaderUse))
            {
                String[] lastReaderUseSplited = lastReaderUse.Split('|');
                if (lastReaderUseSplited.Length >= 1)
                {
                    dlg.Mode = Classes.ProjectFile.ModeFromText(lastReaderUseSplited[0]);
                }
                if (lastReaderUseSplited.Length >= 2)
                {
                    dlg.deviceName = lastReaderUseSplited[1];
                }
            }
            dlg.SupportedModes = projectFile.SupportedModes;
            
            ShadowForm.Shade(this);

            if (dlg.ShowDialog(this) != DialogResult.OK)
            {
                ShadowForm.Unshade();
                return;
            }

            String readerMode = Classes.ProjectFile.ModeToText(dlg.Mode);
            String readerPort = dlg.deviceName;

            // Reader.Create returning null ends the operation silently after the shade is removed.
            Classes.Reader reader = Classes.Reader.Create(dlg.Mode, dlg.deviceName);
            if (reader == null)
            {
                ShadowForm.Unshade();
                return;
            }

            ShadowForm.Unshade();

            // The current mode and port are stored globally so ElevateAndResetReader can find the
            // reader later. The per-project entry drops the "|" part when the device name is
            // empty.
            AppUtils.WriteSettingString("CurrentReaderMode", Classes.ProjectFile.ModeToText(dlg.Mode));
            AppUtils.WriteSettingString("CurrentReaderPort", dlg.deviceName);
            lastReaderUse = Classes.ProjectFile.ModeToText(dlg.Mode);
            if (!String.IsNullOrEmpty(dlg.deviceName))
            {
                lastReaderUse += "|" + dlg.deviceName;
            }
            AppUtils.WriteSectionSettingString("Connections", projectFile.FileName, lastReaderUse);

            Forms.WriteToReaderForm dlgWrite = new Forms.WriteToReaderForm();
            dlgWrite.Prepare(projectFile, dlg.Mode, reader, readerPort, this.userPinOrPassword);

            if (dlgWrite.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            // The reset notice appears only after the write dialog ends with OK.
            if (dlgWrite.ReaderNeedReset())
            {
                MessageBox.Show(this, Translations.ResetReaderManually, Translations.ResetNeeded, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        private void MiWriteReaderClick(object sender, EventArgs e)
        {
            writeConfigurationIntoReader();
        }
        private void changeEditMode()
        {
            // Updates the toolbar image before acting on the project. Image index 1 is used while
            // the menu item is checked and index 0 otherwise.
            if (miEdit.Checked)
            {
                toolStripBtnEditMode.Image = imageList1.Images[1];
            }
            else
            {
                toolStripBtnEditMode.Image = imageList1.Images[0];
            }

            if (projectFile != null)
            {
                if (miEdit.Checked)
                {
                    Logger.Trace("Going Read+Write");
                    projectFile.SetWritable(true);
                }
                else
                {
                    // Read-only mode is refused while there are unsaved changes. Re-checking
                    // miEdit raises CheckedChanged, which runs changeEditMode again with Checked
                    // true, so the project stays writable and the toolbar image is set back.
                    if (projectFile.IsUpdated)
                    {
                        MessageBox.Show(this, Translations.UnsavedChanges, Translations.CantLeave, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        miEdit.Checked = true;
                        return;
                    }

                    Logger.Trace("Going Read Only");
                    projectFile.SetWritable(false);
                }

                Cursor.Current = Cursors.WaitCursor;
                // The whole tree and its editors are rebuilt after the writable state changes; a
                // failure to redisplay is fatal.
                if (!ShowProject(out string msg))
                {
                    WinUtils.FatalError(msg, Translations.FailedDisplayAgain);
                }
                Cursor.Current = Cursors.Default;
            }
            ProjectWatcher();
        }
        private void MiEditCheckedChanged(object sender, EventArgs e)
        {
            changeEditMode();
        }
        // managing read/write on nortavexs
        private void MiReadCardClick(object sender, EventArgs e)
        {

        }
        private void MiWriteCardClick(object sender, EventArgs e)
        {
            // Commits the focused editor so the card wizard writes current values.
            ValidateFormContent();

            Wizards.WizardNortaVex.RunWrite(this, projectFile);
        }
        private void MiEraseNortaVexClick(object sender, EventArgs e)
        {
            Wizards.WizardNortaVex.RunErase(this, projectFile);
        }
        // managing the register window
        private void PictureProductDoubleClick(object sender, EventArgs e)
        {
            // ProjectWatcher pushes the registers only into a visible register window, so it must
            // run after Show for the window to be filled.
            showRegistersForm.Show();
            ProjectWatcher();
        }
        private void AboutToolStripMenuItemClick(object sender, EventArgs e)
        {
            ShadowForm.Shade(this);
            AboutForm dlg = new AboutForm();
            // Shows the version of the loaded main configuration in the About dialog.
            dlg.SetMoreMessage("Version of multiconf-products.xml: " + mainConfiguration.ConfigurationVersion);

            dlg.ShowDialog(this);
            ShadowForm.Unshade();
        }

        /* measure watcher events */
        private bool suspendWatcher = false;
        private Forms.ShowRegistersForm showRegistersForm;
        /// <summary>
        /// Public because each ProjectFile receives it as a callback. While suspendWatcher is set,
        /// the whole call is skipped: neither the menus nor the register window are updated.
        /// </summary>
        public void ProjectWatcher()
        {
            if (suspendWatcher)
            {
                return;
            }

            ReflectProjectState();

            if (showRegistersForm != null && showRegistersForm.Visible && projectFile != null && projectFile.Registers != null)
            {
                showRegistersForm.ShowRegisters(projectFile.Registers);
            }
        }

       

        /// <summary>
        /// Loaded once in the constructor and shared by every ProjectFile this form creates.
        /// </summary>
        private MainConfiguration mainConfiguration;
        /// <summary>
        /// Null whenever no project is open. ReflectProjectState and CloseProjectFile both branch
        /// on that.
        /// </summary>
        private Classes.ProjectFile projectFile;
        private AppMRU appMRU;
        private Classes.ProgramUpdate prgUpdate;
        private Thread ThreadUpdate;

        private string userPinOrPassword = null;
        private CanShowUpdateScreenDelegate canShowUpdateScreenDelegate;
        /// <summary>
        /// Written only on the UI thread by CanShowUpdateConfigurationScreen and read by
        /// ShowUpdateConfigurationScreen.
        /// </summary>
        private bool canShowUpdateScreen = false;
        private string newConfigurationFile;
        /// <summary>
        /// True only when the constructor's file argument loaded successfully; it suppresses the
        /// first welcome screen.
        /// </summary>
        private bool initialProjectOpen = false;

        private void ClearControls()
        {
            // Disposing a control removes it from pControl.Controls, so the loop runs on a copy
            Control[] controls = new Control[pControl.Controls.Count];
            pControl.Controls.CopyTo(controls, 0);
            foreach (Control ctrl in controls)
            {
                // Editors of this kind write their value back before they are disposed, so leaving
                // a node keeps its edits.
                if(ctrl is RfidScannerConfig.Iwm2ControlAbstract)
                {
                    (ctrl as RfidScannerConfig.Iwm2ControlAbstract).SaveValue();
                }

                ctrl.Dispose();
            }
            // Empties whatever is left in the panel after the disposal loop.
            pControl.Controls.Clear();
        }
        private void ClearProjectView()
        {
            // Saves and removes the node editors first, then empties the tree and hides the
            // product picture.
            this.ClearControls();
            this.treeView.Nodes.Clear();
            this.pictureProduct.Hide();
        }
        private bool ShowProject(out string ErrorMsg)
        {
            // Each display starts from an empty view. BeginUpdate and EndUpdate are paired on both
            // the error path and the success path, so the tree never stays frozen. ErrorMsg comes
            // from CreateConfigurationTree when it fails and is set to "" on success. Every
            // successful call, including the redisplay after an edit-mode change, may bring up the
            // configuration update offer.
            ClearProjectView();

            projectFile.LoadIcon(this.pictureProduct);

            this.treeView.BeginUpdate();
            this.treeView.Nodes.Clear();
            if (!projectFile.CreateConfigurationTree(treeView, out ErrorMsg))
            {
                this.treeView.EndUpdate();
                return false;
            }

            this.treeView.ExpandAll();
            this.treeView.EndUpdate();

            ErrorMsg = "";
            ShowUpdateConfigurationScreen();
            return true;
        }
        private string FormTitle = "";
        private void ReflectProjectState()
        {
            // With no project, the title reverts to FormTitle and every project command is
            // disabled, with the toolbar mirroring the menu items.
            if (projectFile == null)
            {
                this.Text = FormTitle;
                miSave.Enabled = false;
                toolStripBtnSave.Enabled = miSave.Enabled;
                miSaveAs.Enabled = false;
                toolStripBtnSaveAs.Enabled = miSaveAs.Enabled;
                miEdit.Checked = false;
                miEdit.Enabled = false;
                toolStripBtnEditMode.Enabled = miEdit.Enabled;
                toolStripBtnEditMode.Checked = miEdit.Checked;
                miReadCard.Enabled = false;
                miWriteCard.Enabled = false;
                miEraseNortaVex.Enabled = false;
                miReadReader.Enabled = false;
                miWriteReader.Enabled = false;
                testTemplatesToolStripMenuItem.Enabled = false;
                toolStripBtnTestTemplates.Enabled = false;

                return;
            }

            if (projectFile.FileName == null)
            {
                this.Text = FormTitle + Translations.NewProject;
            }
            else
            {
                this.Text = FormTitle + " [" + Path.GetFileName(projectFile.FileName) + "]";
                if (projectFile.IsUpdated)
                {
                    this.Text += Translations.Updated;
                }
            }
            // Save needs both a file name and changes; Save As needs only changes. For example, a
            // titled, unchanged project disables both, while an untitled, changed one enables only
            // Save As.
            miSave.Enabled = ((projectFile.FileName != null) && projectFile.IsUpdated);
            toolStripBtnSave.Enabled = miSave.Enabled;
            miSaveAs.Enabled = projectFile.IsUpdated;
            toolStripBtnSaveAs.Enabled = miSaveAs.Enabled;

            // Assigning Checked raises CheckedChanged, and therefore changeEditMode, whenever it
            // differs from IsWritable.
            miEdit.Checked = projectFile.IsWritable;

            if(miEdit.Checked)
            {
                toolStripBtnEditMode.Image = imageList1.Images[1];
            }
            else
            {
                toolStripBtnEditMode.Image = imageList1.Images[0];
            }

            miEdit.Enabled = true;
            toolStripBtnEditMode.Enabled = true;
            testTemplatesToolStripMenuItem.Enabled = true;
            toolStripBtnTestTemplates.Enabled = true;

            // The card commands are enabled when either nortavex version is supported, and
            // erase follows write.
            miWriteCard.Enabled = miReadCard.Enabled = projectFile.SupportedModes.Contains(Classes.ProjectFile.Mode.NortaVexV1) || projectFile.SupportedModes.Contains(Classes.ProjectFile.Mode.NortaVexV2);
            miEraseNortaVex.Enabled = miWriteCard.Enabled;

            // Writing to a reader is offered when the project supports any one of the six reader
            // connection modes.
            miWriteReader.Enabled = projectFile.SupportedModes.Contains(Classes.ProjectFile.Mode.PCSC) || projectFile.SupportedModes.Contains(Classes.ProjectFile.Mode.BluetoothLE) || projectFile.SupportedModes.Contains(Classes.ProjectFile.Mode.RdrSerial) || projectFile.SupportedModes.Contains(Classes.ProjectFile.Mode.RdrTelnet) || projectFile.SupportedModes.Contains(Classes.ProjectFile.Mode.SpringProx) || projectFile.SupportedModes.Contains(Classes.ProjectFile.Mode.RdrHID);
        }
        private void TreeViewAfterSelect(object sender, TreeViewEventArgs e)
        {
            // The previous node's editors are saved and disposed even when nothing ends up
            // selected.
            ClearControls();
            if (this.treeView.SelectedNode != null)
            {
                // The panel stays hidden while CreateNodeControls fills it and is shown again once
                // the controls are built.
                this.pControl.Visible = false;

                projectFile.CreateNodeControls(this.treeView.SelectedNode, pControl);

                 this.pControl.Visible = true;
            }
        }

        /* Management of microsoft permission */
        private void ElevateAndResetReader(Uac uac)
        {
            // Acts only when the preference allows it and the stored ResetReader flag equals 1.
            // The flag and the stored mode and port are cleared before any attempt, so each
            // request is tried once, even if creating or resetting the reader fails. A USB reset
            // is attempted only when the reader supports it and the process runs as administrator.
            if (Classes.Preferences.ReaderResetOnApplicationDemand())
            {
                int resetReader = AppUtils.ReadSettingInt("ResetReader", 0);
                if (resetReader == 1)
                {
                    AppUtils.WriteSettingInt("ResetReader", 0);
                    String readerMode = AppUtils.ReadSettingString("CurrentReaderMode", "");
                    String readerPort = AppUtils.ReadSettingString("CurrentReaderPort", "");
                    AppUtils.WriteSettingString("CurrentReaderMode", "");
                    AppUtils.WriteSettingString("CurrentReaderPort", "");
                    if (String.IsNullOrEmpty(readerMode))
                    {
                        return;
                    }

                    Classes.Reader reader = Classes.Reader.Create(Classes.ProjectFile.ModeFromText(readerMode), readerPort);
                    if (reader == null)
                    {
                        return;
                    }
                    if (reader.SupportsUsbReset() && uac.IsRunAsAdmin())
                    {
                        try
                        {
                            if (reader.UsbReset())
                            {
                                MessageBox.Show(this, Translations.ReaderReseted);
                            }
                            else
                            {
                                MessageBox.Show(this, Translations.ReaderNotReseted);
                            }
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show(this, String.Format(Translations.ReaderNotReseted, e.Message));
                        }
                    }
                }
            }
        }
        // Management form validation
        private void ValidateFormContent()
        {
            // Suspends watcher refreshes while the form validates. Validate(false) validates
            // regardless of the AutoValidate setting. A failed validation only shows a message;
            // callers carry on.
            this.suspendWatcher = true;
            // I cannot find something with that WON'T search only in Tabs and Panel ( ValidateChildren )
            if (!this.Validate(false))
            {
                MessageBox.Show(this, Translations.ValidateContent);
            }
            this.suspendWatcher = false;
        }

        private void MenuStrip1MenuActivate(object sender, EventArgs e)
        {
            // Opening the menu bar commits the focused editor first, so menu commands work on
            // validated values.
            ValidateFormContent();
        }

        private void ReaderDocumentationToolStripMenuItemClick(object sender, EventArgs e)
        {
            // Any failure to start the browser is ignored.
            try
            {
                Process.Start(@"https://www.readervendor.example/en/download/devdoc");
            }
            catch (Exception) { }
        }

        private void TemplatesDocumentationToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                Process.Start(@"https://www.readervendor.example/en/download/find/file/pma13205");
            }
            catch (Exception) { }
        }

        private void LinkUpdateClick(object sender, EventArgs e)
        {
            // The click opens the download page only after the link has been made visible and
            // enabled again.
            if(linkUpdate.Visible && linkUpdate.Enabled)
            {
                try
                {
                    Process.Start(@"https://www.readervendor.example/download/software");
                }
                catch (Exception) { }
            }
        }

        private void ToolStripBtnHomeClick(object sender, EventArgs e)
        {
            goToWelcome();
        }

        private void ToolStripBtnNewClick(object sender, EventArgs e)
        {
            newProject();
        }

        private void ToolStripBtnOpenClick(object sender, EventArgs e)
        {
            OpenProjectFromMenu();
        }

        private void ToolStripBtnSaveClick(object sender, EventArgs e)
        {
            SaveProjectFromMenu();
        }

        private void ToolStripBtnSaveAsClick(object sender, EventArgs e)
        {
            saveAsProject();
        }

        private void ToolStripBtnOptionsClick(object sender, EventArgs e)
        {
            openOptions();
        }

        private void ToolStripBtnEditModeClick(object sender, EventArgs e)
        {
            // Toggles the menu item, which also raises its CheckedChanged handler, then applies
            // the mode.
            miEdit.Checked = !miEdit.Checked;
            changeEditMode();
        }

        private void ToolStripBtnWriteReaderClick(object sender, EventArgs e)
        {
            writeConfigurationIntoReader();
        }

        private void TestTemplatesToolStripMenuItemClick(object sender, EventArgs e)
        {
            OpenTestTemplatesForm();
        }

        private void ToolStripBtnTestTemplatesClick(object sender, EventArgs e)
        {
            OpenTestTemplatesForm();
        }

        private void OpenTestTemplatesForm()
        {

            // The simulator library is initialized first. Any exception, not only a missing
            // library, logs the error, shows a message and ends the operation without opening a
            // dialog.
            ShadowForm.Shade(this);

            // Load the template simulator library
            try
            {
                VeldaNix.LibCs.Logger.Trace("Loading iwm2_simulator.dll");
                VeldaNix.SmartReader.Iwm2Simulator.IWM2_Simulator_Init();        // Throws DllNotFoundException if not found
                VeldaNix.LibCs.Logger.Trace("Library loaded, querying version");
                string version = VeldaNix.SmartReader.Iwm2Simulator.IWM2_Simulator_VersionString();
                VeldaNix.LibCs.Logger.Info("Loaded iwm2_simulator.dll version " + version);
            }
            catch(Exception e)
            {
                VeldaNix.LibCs.Logger.Error("Failed to load iwm2_simulator.dll");
                VeldaNix.LibCs.Logger.Error(e.Message);
                MessageBox.Show(this, "The external library, required to test the templates, is missing or invalid. Please verify the program installation.", "Test Templates: not available", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                ShadowForm.Unshade();
                return;
            }

            // Reader selection is restricted to PC/SC, which is both the preselected mode and the
            // only one offered.
            Forms.SelectReaderForm dlg = new Forms.SelectReaderForm();
            // Prepare the form
            dlg.Text = "Select a PC/SC reader to test the template";
            dlg.Mode = Classes.ProjectFile.Mode.PCSC;
            dlg.SupportedModes = new List<Classes.ProjectFile.Mode>();
            dlg.SupportedModes.Add(MultiConf.Classes.ProjectFile.Mode.PCSC);
            dlg.SetRefreshPcscNonEmpty(false);

            if (dlg.ShowDialog(this) != DialogResult.OK)
            {
                ShadowForm.Unshade();
                return;
            }
            // The test form works on the current project's registers; both commands are disabled
            // by ReflectProjectState while no project is open.
            Forms.TestTemplateForm dlgTest = new Forms.TestTemplateForm(dlg.deviceName, projectFile.Registers);
            dlgTest.ShowDialog(this);

            ShadowForm.Unshade();
        }

        private void changelogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShadowForm.Shade(this);
            Forms.Changelog changelogForm = new Forms.Changelog();
            // The changelog opens non-modally, so the shade is removed as soon as it appears.
            changelogForm.Show();
            ShadowForm.Unshade();
        }
    }
    
}
