/*
 * Main window of the program. It holds at most one open project in projectFile, built on the
 * product configuration loaded once in the constructor. Every menu and toolbar action goes through
 * a small set of methods: create, open, save, close, edit mode, reader and card operations. Each
 * of them ends by calling ProjectWatcher, which recomputes the title and enabled items through
 * ReflectProjectState. The suspendWatcher flag is shared state that holds those refreshes back
 * while the view is rebuilt, validated or torn down. Updater callbacks can arrive off the UI
 * thread and are re-posted to it with BeginInvoke before any form state is touched.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using MultiConf.Classes;
using MultiConf.Controls;
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;
using VeldaNix.LibCs.Windows.Forms;
using VeldaNix.SmartReader;
using System.Reflection;
using MultiConf.Wizards;

namespace MultiConf.Forms
{
	public partial class MainForm : Form
	{
		/// <summary>
		/// Set from the constructor; when true, MainFormShown opens the registers window as soon as
		/// the form appears.
		/// </summary>
		private bool ShowRegisters = false;

		/// <summary>
		/// Created once in the constructor and handed to every ProjectFile and to
		/// CreateProjectForm, so all projects share the same product list.
		/// </summary>
		private MainConfiguration mainConfiguration = null;
		/// <summary>
		/// Null means no project is open. Only CloseProjectFile puts it back to null;
		/// CreateNewProject and OpenProjectFile replace it with a new ProjectFile.
		/// </summary>
		private ProjectFile projectFile = null;
		/// <summary>
		/// Created at the end of MainFormShown; OnUpdaterReady reads the published versions from
		/// it.
		/// </summary>
		private AppUpdater appUpdater = null;
		/// <summary>
		/// Bound to the miRecent menu in the constructor; open and save add paths to it, and failed
		/// opens remove them.
		/// </summary>
		private AppMRU appMRU = null;

        /// <summary>
        /// Handed to WriteToReaderForm.Prepare when a configuration is written into a reader.
        /// </summary>
        string userPinOrPassword;

		/// <summary>
		/// Passed as the change callback to every ProjectFile, so project edits land here as well
		/// as the form's own calls. While suspendWatcher is set it returns at once. The registers
		/// window is refreshed only when it is visible and the project has registers.
		/// </summary>
		public void ProjectWatcher()
		{
			if (suspendWatcher)
				return;

			// Evaluate the state of each menu, depending on the project state
			ReflectProjectState();

			// Update the projet version if the register window is currently opened
			if (showRegistersForm != null && showRegistersForm.Visible && projectFile != null && projectFile.Registers != null)
				showRegistersForm.ShowRegisters(projectFile.Registers);
		}

		/// <summary>
		/// When true, a cancelled or failed new/open falls back to WelcomeScreen. Startup also
		/// shows the welcome screen unless a project was opened from the constructor.
		/// </summary>
		bool UseWelcome = true;

		bool ShowSplash = true;

		/// <summary>
		/// Version of the configuration loaded at start; OnUpdaterReady compares it with the
		/// version published on the server.
		/// </summary>
		string mainConfigurationVersion = "";

		/// <summary>
		/// Lets CanShowUpdateConfigurationScreen post itself, with the same arguments, to the UI
		/// thread.
		/// </summary>
		public delegate void CanShowUpdateScreenDelegate(bool canShow, string newVersion);

		CanShowUpdateScreenDelegate canShowUpdateScreenDelegate = null;
		/// <summary>
		/// Both set by CanShowUpdateConfigurationScreen and read by ShowUpdateConfigurationScreen.
		/// The flag stays set after the dialog, so the offer can come back on the next ShowProject.
		/// </summary>
		bool canShowUpdateScreen = false;
		string newConfigurationFile = "";

		/// <summary>
		/// True only when the project file passed to the constructor opened successfully;
		/// MainFormShown then skips the welcome screen.
		/// </summary>
		bool initialProjectOpen = false;

		#region Management of main form

		/// <summary>
		/// While true, ProjectWatcher does nothing. Code that sets it must clear it again and
		/// usually calls ProjectWatcher afterwards to catch up.
		/// </summary>
		bool suspendWatcher = false;

		/// <summary>
		/// Created once and reused; it is shown by a double-click on the product picture or by the
		/// ShowRegisters option.
		/// </summary>
		private ProjectRawContentForm showRegistersForm = null;

		/// <summary>
		/// InitializeComponent must run before LoadFormAspect and before anything touches controls.
		/// appMRU and mainConfiguration must exist before OpenProjectFile, which uses both. The
		/// final ProjectWatcher sets the menus whether or not a project opened.
		/// </summary>
		public MainForm(string productsFilename = null, string ProjectFileName = null, bool ShowSplash = true, bool ShowRegisters = false)
		{
			this.ShowSplash = ShowSplash;
			this.ShowRegisters = ShowRegisters;

			InitializeComponent();
			AppConfig.LoadFormAspect(this);
			
			linkUpdate.Visible = false;
			showRegistersForm = new ProjectRawContentForm();

			// The title is made from the executable's version info: company name, then file
			// description, then file version, separated by spaces.
			FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
			this.FormTitle = myFileVersionInfo.CompanyName + " " + myFileVersionInfo.FileDescription + " " + myFileVersionInfo.FileVersion;
			this.Text = this.FormTitle;

			appMRU = new AppMRU(this.miRecent, Application.ProductName, new Action<Object, EventArgs>(this.OnRecentFileClick), new Action<Object, EventArgs>(this.OnClearRecentFilesClick));

			mainConfiguration = new MainConfiguration(productsFilename);
			mainConfigurationVersion = mainConfiguration.Version;

			if (!string.IsNullOrEmpty(ProjectFileName))
				initialProjectOpen = OpenProjectFile(ProjectFileName);

			ProjectWatcher();
		}

		HiddenNode hiddenNode = new HiddenNode();

		/// <summary>
		/// Runs once the form is visible, so the modal dialogs it opens have an owner. The updater
		/// starts last, after the welcome loop has returned.
		/// </summary>
		void MainFormShown(object sender, System.EventArgs e)
		{
			if (this.ShowSplash)
			{
				ShadowForm.Shade(this);
				SplashForm.DoShowDialog(this);
				ShadowForm.Unshade();
			}

			if (ShowRegisters)
			{
				showRegistersForm.Show();
				ProjectWatcher();
			}

			if (UseWelcome && !initialProjectOpen)
				WelcomeScreen();

			appUpdater = new AppUpdater("multiconf", OnUpdaterReady);
		}

		/// <summary>
		/// May be called from a worker thread; in that case the call is re-posted to the UI thread
		/// and this invocation returns. The stored values only take effect the next time
		/// ShowProject calls ShowUpdateConfigurationScreen.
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

		delegate void OnUpdaterReadyInvoker();

		/// <summary>
		/// Callback given to AppUpdater; it marshals itself to the UI thread first. A newer program
		/// or a newer configuration shows the update link. The package name is built from the
		/// published version: version 3.2 gives confMultiConf-3.2.zip.
		/// </summary>
		void OnUpdaterReady()
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new OnUpdaterReadyInvoker(this.OnUpdaterReady));
				return;
			}

			Logger.Debug("App. version : server {0}, local {1}", appUpdater.PublishedApplicationVersion, AppInfo.FullVersion);
			Logger.Debug("Conf. version: server {0}, local {1}", appUpdater.PublishedConfigurationVersion, mainConfigurationVersion);

			if (appUpdater.HasNewApplicationVersion())
			{
				Logger.Debug("The app. version on the server is newer");
				linkUpdate.Visible = true;
			}

			if (appUpdater.HasNewConfigurationVersion(mainConfigurationVersion))
			{
				Logger.Debug("The conf. version on the server is newer");
				linkUpdate.Visible = true;
				// The package is offered (at the next project view) only when the program itself is up to date
				if (!appUpdater.HasNewApplicationVersion())
					CanShowUpdateConfigurationScreen(true, "confMultiConf-" + appUpdater.PublishedConfigurationVersion + ".zip");
			}
		}

		/// <summary>
		/// OK closes the form through Close, so FormClosing still asks about unsaved changes. Abort
		/// stores the do-not-ask setting, which makes every later call skip the dialog. Any other
		/// result leaves the offer pending.
		/// </summary>
		public void ShowUpdateConfigurationScreen()
		{
			bool Ignore = AppConfig.ReadSettingBool("DoNotAskAgainForConfigurationUpdate", false);

			if ((canShowUpdateScreen) && (!Ignore))
			{
				UpdateConfigurationForm dlg = new UpdateConfigurationForm(newConfigurationFile);
				switch (dlg.ShowDialog(this))
				{
					case DialogResult.OK:
						MessageBox.Show(this, T._("A new configuration package has been downloaded. The application must be restarted to activate the new package") + ".", T._("MultiConf must close now"));
						ValidateFormContent();
						Close();
						break;

					case DialogResult.Abort:
						AppConfig.WriteSettingBool("DoNotAskAgainForConfigurationUpdate", true);
						break;

				}
			}
		}

		/// <summary>
		/// The current project is dropped without asking (SilentDiscard true), so callers that must
		/// keep edits call CloseProjectFile(false) first. The loop only ends once a project is
		/// created or opened, or when the user picks Cancel on the retry box. The welcome form
		/// returns either ":new", ":open" or a recent file path.
		/// </summary>
		void WelcomeScreen()
		{
			// Close any opened project

			this.CloseProjectFile(true);

			// Present the welcom screen to choose a project

			while (true)
			{
				WelcomeForm welcome = new WelcomeForm();

				ShadowForm.Shade(this);
				if (welcome.ShowDialog(this) != DialogResult.OK)
				{
					Logger.Trace("Welcome:Cancel");
					ShadowForm.Unshade();
					if (MessageBox.Show(this, T._("MultiConf can't run without a project file. The application will now exit") + ".", T._("No project selected"), MessageBoxButtons.RetryCancel, MessageBoxIcon.Stop) == DialogResult.Cancel)
					{
						// STOP application
						Application.Exit();
						// Application.Exit does not end this loop, so the return is needed to
						// leave it.
						return;
					}
					continue;
				}
				ShadowForm.Unshade();

				Logger.Trace("Welcome:OK");

				string Filename = welcome.Filename;

				if (Filename == ":new")
				{
					Logger.Trace("Welcome:Create new project file");
					if (CreateNewProject())
						break;
					continue;
				}
				else if (Filename == ":open")
				{
					Logger.Trace("Welcome:Open a project file");

					ShadowForm.Shade(this);
					if (openFileDialog1.ShowDialog(this) != DialogResult.OK)
					{
						ShadowForm.Unshade();
						continue;
					}
					ShadowForm.Unshade();

					Filename = openFileDialog1.FileName;
					Logger.Trace("Welcome:Filename set to " + Filename);
				}
				else
				{
					Logger.Trace("Welcome:Open a recent project file");
				}

				if (OpenProjectFile(Filename))
					break;
			}
		}

		/// <summary>
		/// Validation comes first so that a value still being typed reaches the project before
		/// CloseProjectFile checks IsUpdated.
		/// </summary>
		void goToWelcome()
		{
			ValidateFormContent();
			if (CloseProjectFile(false))
				WelcomeScreen();
		}

		void WelcomeToolStripMenuItemClick(object sender, EventArgs e)
		{
			goToWelcome();
		}
		
		/// <summary>
		/// The watcher is suspended so closing does not refresh the menus. The window aspect is
		/// saved even if closing is then cancelled. If the user cancels or a save fails, the close
		/// is cancelled and the watcher is turned back on.
		/// </summary>
		void MainFormFormClosing(object sender, FormClosingEventArgs e)
		{
			this.suspendWatcher = true;

			AppConfig.SaveFormAspect(this);

			if (!CloseProjectFile(false))
			{
				e.Cancel = true;
				this.suspendWatcher = false;
				ProjectWatcher();
			}
		}

		/// <summary>
		/// Returns true when nothing is open or the project was released. It returns false, leaving
		/// the project intact, when the user picks Cancel or a Yes-save fails. No is the default
		/// button. The view is cleared with the watcher suspended and refreshed once afterwards,
		/// with projectFile already null.
		/// </summary>
		bool CloseProjectFile(bool SilentDiscard)
		{
			if (projectFile != null)
			{
				Logger.Debug("Close project file");

				if (projectFile.IsUpdated)
				{
					Logger.Debug("Project content has been updated");

					if (!SilentDiscard)
					{
						Logger.Debug("Ask confirmation");
						switch (MessageBox.Show(this, T._("There are unsaved changes") + ".\n" + T._("Click Yes to save the new configuration data into the project file") + ".\n" + T._("Click No to discard all unsaved changes") + ".", T._("Save changes?"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
						{
							case DialogResult.Yes:
								Logger.Debug("Save the changes");
								if (!SaveProjectFile())
								{
									Logger.Debug("Failed to save the project");
									return false;
								}
								break;
							case DialogResult.No:
								Logger.Debug("Discard the changes");
								break;
							default:
								Logger.Debug("Keep the changes, cancel the closing");
								return false;
						}
					}
				}

				Logger.Debug("Cleaning project file");
				projectFile = null;

				suspendWatcher = true;
				ClearProjectView();
				suspendWatcher = false;
				ProjectWatcher();
			}

			return true;
		}

		#endregion

		/// <summary>
		/// Base window title; ReflectProjectState appends the project name and updated marker to
		/// it.
		/// </summary>
		string FormTitle = "";

		#region Management of project files

		/// <summary>
		/// With a single product configured, the chooser is skipped. False is returned only when
		/// the chooser is cancelled; an unsupported product or a tree failure ends in FatalError.
		/// Setting miEdit.Checked raises MiEditCheckedChanged when the state changes, in addition
		/// to the explicit changeEditMode call.
		/// </summary>
		bool CreateNewProject()
		{
			String ProductID, ErrorMsg;

			if (mainConfiguration.SingleProduct)
			{
				ProductID = mainConfiguration.GetSingleProductID();
			}
			else
			{
				ShadowForm.Shade(this);
				CreateProjectForm dlg = new CreateProjectForm(mainConfiguration);
				if (dlg.ShowDialog(this) != DialogResult.OK)
				{
					ShadowForm.Unshade();
					return false;
				}
				ShadowForm.Unshade();
				ProductID = dlg.ProductID;
			}

			this.suspendWatcher = true;

			projectFile = new ProjectFile(mainConfiguration, ProjectWatcher);
			if (!projectFile.SetProduct(ProductID))
				WinUtils.FatalError(T._("Product '{0}' is not supported.", ProductID), T._("Failed to create the new project"));

			if (!ShowProject(out ErrorMsg))
				WinUtils.FatalError(ErrorMsg, T._("Can't display the project tree"));

			this.suspendWatcher = false;
			ProjectWatcher();

			// Automatically switch the project in edit mode
			miEdit.Checked = true;
			changeEditMode();

			return true;
		}

		/// <summary>
		/// Returns false when the file dialog is cancelled or the chosen file fails to load or
		/// display.
		/// </summary>
		bool OpenProject()
		{
			ShadowForm.Shade(this);
			if (openFileDialog1.ShowDialog(this) != DialogResult.OK)
			{
				ShadowForm.Unshade();
				return false;
			}

			String Filename = openFileDialog1.FileName;
			ShadowForm.Unshade();
			return OpenProjectFile(Filename);
		}

		/// <summary>
		/// On either failure the path is removed from the recent list, so entries that no longer
		/// load disappear; only a full success adds it. The wait cursor is reset on every exit
		/// path.
		/// </summary>
		bool OpenProjectFile(String projectFileName)
		{
			Cursor.Current = Cursors.WaitCursor;

			Logger.Trace("Opening project file " + projectFileName);

			// Load the project file

			projectFile = new ProjectFile(mainConfiguration, ProjectWatcher);
			String ErrorMsg;

			if (!projectFile.LoadFromFile(projectFileName, out ErrorMsg))
			{
				Logger.Trace("Failed to load the project file");
				Cursor.Current = Cursors.Default;
				MessageBox.Show(this, ErrorMsg, T._("Can't open the project file"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				appMRU.RemoveRecentFile(projectFileName);
				return false;
			}

			if (!ShowProject(out ErrorMsg))
			{
				Logger.Trace("Failed to display the project file");
				Cursor.Current = Cursors.Default;
				MessageBox.Show(this, ErrorMsg, T._("Can't display the project tree"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				appMRU.RemoveRecentFile(projectFileName);
				return false;
			}

			appMRU.AddRecentFile(projectFileName);
			ProjectWatcher();
			Cursor.Current = Cursors.Default;

			return true;
		}

		/// <summary>
		/// A null or empty filename means saving under the project's own name; FatalError is raised
		/// when neither name exists. A failed save shows the error and returns false without
		/// touching the recent list.
		/// </summary>
		bool SaveProjectFile(String filename)
		{
			if (projectFile == null)
				WinUtils.FatalError(T._("Internal consistency check error: {0}.", T._("Save project invoked without an active project")), "Internal error");

			if (string.IsNullOrEmpty(filename))
			{
				if (string.IsNullOrEmpty(projectFile.FileName))
					WinUtils.FatalError(T._("Internal consistency check error: {0}.", T._("Save project invoked but the project does not have a file name yet")), "Internal error");
				filename = projectFile.FileName;
			}

			String ErrorMsg;
			if (!projectFile.SaveToFile(filename, out ErrorMsg))
			{
				MessageBox.Show(this, ErrorMsg, T._("Can't save the project file"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			ProjectWatcher();

			appMRU.AddRecentFile(filename);

			return true;
		}

		/// <summary>
		/// A project without a file name asks for one; cancelling returns false, which makes
		/// CloseProjectFile abort the close.
		/// </summary>
		bool SaveProjectFile()
		{
			if (projectFile == null)
				WinUtils.FatalError(T._("Internal consistency check error: {0}.", T._("Save project invoked without an active project")), "Internal error");

			if (string.IsNullOrEmpty(projectFile.FileName))
			{
				if (saveFileDialog1.ShowDialog(this) != DialogResult.OK)
				{
					return false;
				}

				return SaveProjectFile(saveFileDialog1.FileName);
			}

			return SaveProjectFile(null);
		}

		/// <summary>
		/// If the close is refused, nothing else happens. If the close succeeds but creation is
		/// cancelled, no project is left open, so the welcome screen is shown when UseWelcome
		/// allows.
		/// </summary>
		void newProject()
		{
			ValidateFormContent();
			if (CloseProjectFile(false))
			{
				if ((!CreateNewProject()) && UseWelcome)
					WelcomeScreen();
			}
		}

		void miNewClick(object sender, EventArgs e)
		{
			newProject();
		}

		/// <summary>
		/// Same close-then-fallback pattern as newProject, using the open dialog.
		/// </summary>
		void OpenProjectFromMenu()
		{
			if (CloseProjectFile(false))
			{
				if ((!OpenProject()) && UseWelcome)
					WelcomeScreen();
			}
		}

		void miOpenClick(object sender, EventArgs e)
		{
			OpenProjectFromMenu();
		}

		/// <summary>
		/// The menu item's Text is used as the path to open.
		/// </summary>
		private void OnRecentFileClick(Object sender, EventArgs e)
		{
			if (CloseProjectFile(false))
			{
				String filename = (sender as ToolStripItem).Text;
				if ((!OpenProjectFile(filename)) && UseWelcome)
					WelcomeScreen();
			}
		}

		private void OnClearRecentFilesClick(Object sender, EventArgs e)
		{
			miSaveAs.Enabled = true;
			miSaveAs.Visible = true;
			toolStripBtnSaveAs.Enabled = true;
			toolStripBtnSaveAs.Visible = true;
		}

		/// <summary>
		/// The result of SaveProjectFile is not checked here; its errors are already reported by a
		/// message box inside it.
		/// </summary>
		void SaveProjectFromMenu()
		{
			ValidateFormContent();

			Cursor.Current = Cursors.WaitCursor;
			SaveProjectFile();
			ProjectWatcher();
			Cursor.Current = Cursors.Default;
		}

		void miSaveClick(object sender, EventArgs e)
		{
			SaveProjectFromMenu();
		}

		/// <summary>
		/// ProjectWatcher runs whether or not the dialog was accepted, so the title and menus are
		/// always recomputed.
		/// </summary>
		void saveAsProject()
		{
			if (saveFileDialog1.ShowDialog(this) == DialogResult.OK)
			{
				Cursor.Current = Cursors.WaitCursor;

				if (SaveProjectFile(saveFileDialog1.FileName))
				{
					miSave.Enabled = true;
					toolStripBtnSave.Enabled = miSave.Enabled;
				}

				Cursor.Current = Cursors.Default;
			}

			ProjectWatcher();
		}

		void miSaveAsClick(object sender, EventArgs e)
		{
			saveAsProject();
		}
		#endregion

		#region Options and system stuff
		
		/// <summary>
		/// On a language change, the window is minimized (if maximized) or shrunk to its minimum
		/// size while ChangeCulture reapplies resources, then its state or size is restored. Only
		/// "en" and "fr" are reapplied at runtime, but the restart message is shown for any
		/// language.
		/// </summary>
		void openOptions()
		{
			ShadowForm.Shade(this);
			PreferencesForm dlg = new PreferencesForm();
			if (dlg.ShowDialog(this) != DialogResult.OK)
			{
				ShadowForm.Unshade();
				return;
			}
			ShadowForm.Unshade();

					if (dlg.needToChangeLanguage)
					{
						bool Maxed;
						int h, w;

						Maxed = this.WindowState == FormWindowState.Maximized;
						w = this.Width;
						h = this.Height;

						if (Maxed)
						{
							this.WindowState = FormWindowState.Minimized;
						}
						else
						{
							this.Height = this.MinimumSize.Height;
							this.Width = this.MinimumSize.Width;
						}

						Program.SetLanguage();
						if (Preferences.GetProgramLanguage() == "en")
						{
							RuntimeLocalizer.ChangeCulture(this, "en");
						}
						else if (Preferences.GetProgramLanguage() == "fr")
						{
							RuntimeLocalizer.ChangeCulture(this, "fr");
						}

						if (Maxed)
						{
							this.WindowState = FormWindowState.Maximized;
						}
						else
						{
							this.Height = h;
							this.Width = w;
						}

						MessageBox.Show(this, T._("Restart the application to take the new language in account") + ".", "MultiConf");
					}
		}

		void OptionsToolStripMenuItemClick(object sender, EventArgs e)
		{
			openOptions();
		}

		void miExitClick(object sender, EventArgs e)
		{
			this.ValidateFormContent();
			Close();
		}
		#endregion

		#region Reader operations

		/// <summary>
		/// The last connection for a project is stored under its file name in the "Connections"
		/// section as mode text, then optionally "|" and the device name. Mode "X" with port "COM3"
		/// is stored as "X|COM3", and with no device just "X". The chosen reader is also saved as
		/// CurrentReaderMode/CurrentReaderPort, which ElevateAndResetReader reads later. If
		/// Reader.Create returns null, the method returns without a message.
		/// </summary>
		void writeConfigurationIntoReader()
		{
			ValidateFormContent();

			SelectReaderForm select_dlg = new SelectReaderForm();

			// Get the last uses reader (the reader used for this project, if any, else the current reader)

			String connection = AppConfig.ReadSectionSettingString("Connections", projectFile.FileName, "");

			if (!String.IsNullOrEmpty(connection))
			{
				string[] parts = connection.Split(new char[] { '|' });

				if (parts.Length >= 1)
					select_dlg.Mode = ProjectFile.ModeFromText(parts[0]);

				if (parts.Length >= 2)
					select_dlg.deviceName = parts[1];
			}

			select_dlg.SupportedModes = projectFile.SupportedModes;

			// Ask the user which reader to use!

			ShadowForm.Shade(this);
			if (select_dlg.ShowDialog(this) != DialogResult.OK)
			{
				ShadowForm.Unshade();
				return;
			}

			// Create the connector towards the selected reader

			Reader reader = Reader.Create(select_dlg.Mode, select_dlg.deviceName);

			if (reader == null)
			{
				ShadowForm.Unshade();
				return;
			}
			ShadowForm.Unshade();

			// Remind this reader as the current one

			AppConfig.WriteSettingString("CurrentReaderMode", ProjectFile.ModeToText(select_dlg.Mode));
			AppConfig.WriteSettingString("CurrentReaderPort", select_dlg.deviceName);

			connection = ProjectFile.ModeToText(select_dlg.Mode);
			if (!String.IsNullOrEmpty(select_dlg.deviceName))
				connection += "|" + select_dlg.deviceName;
			AppConfig.WriteSectionSettingString("Connections", projectFile.FileName, connection);

			// Write the product configuration into the reader

			WriteToReaderForm dlg = new WriteToReaderForm();
			dlg.Prepare(projectFile, select_dlg.Mode, reader, select_dlg.deviceName, userPinOrPassword);

			if (dlg.ShowDialog(this) != DialogResult.OK)
				return;

			// Ask the user to manually reset the reader, if we can't

			if (dlg.ReaderNeedReset())
			{
				MessageBox.Show(this, T._("MultiConf is not able to reset this reader") + ".\n" + T._("Please unplug/plug the reader to reset it manually") + ".", T._("Manual reset required"),
					MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		void MiWriteReaderClick(object sender, EventArgs e)
		{
			writeConfigurationIntoReader();
		}

		#endregion

		#region Edit mode

		/// <summary>
		/// The button image is index 1 while editing and index 0 otherwise. The view is cleared
		/// before SetWritable so the controls save their values under the old mode, then the tree
		/// is rebuilt. Refusing to leave edit mode sets miEdit.Checked back to true; that raises
		/// CheckedChanged again and re-enters this method in the editing branch.
		/// </summary>
		void changeEditMode()
		{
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
				{// Switching in edit mode
					Logger.Trace("Going Read+Write");
					ClearProjectView();
					projectFile.SetWritable(true);
				}
				else if (projectFile.IsUpdated)
				{
					MessageBox.Show(this, T._("You must either save or discard the changes before exiting Edit mode") + ".", T._("There are unsaved changes"),
						MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					miEdit.Checked = true;
					return;
				}
				else
				{
					Logger.Trace("Going Read Only");
					ClearProjectView();
					projectFile.SetWritable(false);
				}

				String ErrorMsg;
				Cursor.Current = Cursors.WaitCursor;
				if (!ShowProject(out ErrorMsg))
					WinUtils.FatalError(ErrorMsg, T._("Can't display the project tree"));
				Cursor.Current = Cursors.Default;
			}

			ProjectWatcher();
		}

		void MiEditCheckedChanged(object sender, EventArgs e)
		{
			changeEditMode();
		}

		#endregion

		#region Card operations

		/// <summary>
		/// Each card action passes the current project to WizardNortaVex. Only the write action
		/// validates first, so that edited values are in the project before they are written.
		/// </summary>
		void MiReadCardClick(object sender, EventArgs e)
		{
			WizardNortaVex.RunRead(this, projectFile);
		}

		void MiWriteCardClick(object sender, EventArgs e)
		{
			this.ValidateFormContent();
			WizardNortaVex.RunWrite(this, projectFile);
		}

		void MiEraseNortaVexClick(object sender, EventArgs e)
		{
			WizardNortaVex.RunErase(this, projectFile);
		}

		#endregion

		#region Views

		/// <summary>
		/// ProjectWatcher fills the window that was just shown with the current registers.
		/// </summary>
		void PictureProductDoubleClick(object sender, EventArgs e)
		{
			showRegistersForm.Show();
			ProjectWatcher();
		}

		void AboutToolStripMenuItemClick(object sender, EventArgs e)
		{
            ShadowForm.Shade(this);
            AboutForm dlg = new AboutForm();
            dlg.SetFormStyle(FormStyle.BlueVista);
            dlg.SetMoreMessage("Version of multiconf-products.xml: " + this.mainConfiguration.Version);
            dlg.ShowDialog(this);
            ShadowForm.Unshade();
		}
		
		#endregion

		#region Project tree view and panel

		/// <summary>
		/// SaveValue runs before Dispose so that a control's edited value reaches the project
		/// before the control disappears.
		/// </summary>
		void ClearControls()
		{
			// Disposing a control removes it from pControl.Controls, so the loop runs on a copy
			Control[] controls = new Control[pControl.Controls.Count];
			pControl.Controls.CopyTo(controls, 0);
			foreach (Control control in controls)
			{
				if (control is Iwm2ControlAbstract)
					(control as Iwm2ControlAbstract).SaveValue();
				control.Dispose();
			}

			pControl.Controls.Clear();
		}

		/// <summary>
		/// The product picture is hidden here; ShowProject passes it to LoadIcon again after
		/// clearing.
		/// </summary>
		void ClearProjectView()
		{
			ClearControls();
			treeView.Nodes.Clear();
			this.pictureProduct.Hide();
		}

		/// <summary>
		/// Each path pairs BeginUpdate with EndUpdate. On failure, ErrorMsg holds the text set by
		/// CreateConfigurationTree. After a successful display, any pending configuration update is
		/// offered.
		/// </summary>
		bool ShowProject(out String ErrorMsg)
		{
			ClearProjectView();
			this.projectFile.LoadIcon(this.pictureProduct);
			
			treeView.BeginUpdate();

			treeView.Nodes.Clear();
			if (!this.projectFile.CreateConfigurationTree(this.treeView, out ErrorMsg))
			{
				treeView.EndUpdate();
				return false;
			}
			
			treeView.ExpandAll();
			treeView.EndUpdate();

			ErrorMsg = "";

			ShowUpdateConfigurationScreen();

			return true;
		}

		/// <summary>
		/// Save needs both a file name and changes, and Save As needs changes. The card items need
		/// either nortavex mode, and Write Reader needs any of the seven reader modes.
		/// </summary>
		void ReflectProjectState()
		{
			// With no project, every project command is disabled and edit mode is unchecked.
			// Otherwise the title gets the file name in brackets and " (updated)" when changed,
			// for example "[site.multiconf] (updated)"; a new project shows "[new project]"
			// instead.
			if (projectFile == null)
			{
				this.Text = this.FormTitle;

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
			}
			else
			{
				if (projectFile.FileName == null)
				{
					this.Text = this.FormTitle + String.Format(" [{0}]", T._("New project").ToLower());
				}
				else
				{
					this.Text = this.FormTitle + String.Format(" [{0}]", Path.GetFileName(projectFile.FileName));

					if (projectFile.IsUpdated)
						this.Text += String.Format(" ({0})", T._("Updated").ToLower());
				}
				
				miSave.Enabled = (projectFile.FileName != null) && projectFile.IsUpdated;
				toolStripBtnSave.Enabled = miSave.Enabled;
				miSaveAs.Enabled = projectFile.IsUpdated;
				toolStripBtnSaveAs.Enabled = miSaveAs.Enabled;
				miEdit.Checked = projectFile.IsWritable;
				if (miEdit.Checked)
				{
					toolStripBtnEditMode.Image = imageList1.Images[1];
				}
				else
				{
					toolStripBtnEditMode.Image = imageList1.Images[0];
				}
				miEdit.Enabled = true;
				toolStripBtnEditMode.Enabled = true;

				miWriteCard.Enabled = miReadCard.Enabled = projectFile.SupportedModes.Contains(ProjectFile.Mode.NortaVexV1) || projectFile.SupportedModes.Contains(ProjectFile.Mode.NortaVexV2);
				miEraseNortaVex.Enabled = miWriteCard.Enabled;
				miWriteReader.Enabled = projectFile.SupportedModes.Contains(ProjectFile.Mode.PCSC) || projectFile.SupportedModes.Contains(ProjectFile.Mode.BluetoothLE) || projectFile.SupportedModes.Contains(ProjectFile.Mode.RdrSerial) || projectFile.SupportedModes.Contains(ProjectFile.Mode.RdrTelnet)
               || projectFile.SupportedModes.Contains(ProjectFile.Mode.SpringProx) || projectFile.SupportedModes.Contains(ProjectFile.Mode.RdrHID) || projectFile.SupportedModes.Contains(ProjectFile.Mode.OSDPSerial);
            }
		}

		/// <summary>
		/// The previous node's controls are saved and disposed first. pControl stays hidden while
		/// the new controls are built, then is shown again.
		/// </summary>
		void TreeViewAfterSelect(object sender, TreeViewEventArgs e)
		{
			Logger.Debug("");
			Logger.Debug("TreeViewAfterSelect:ClearControls");
			ClearControls();

			if (treeView.SelectedNode != null)
			{
				pControl.Visible = false;
				Logger.Debug("");
				Logger.Debug("TreeViewAfterSelect:CreateNodeControls");
				this.projectFile.CreateNodeControls(treeView.SelectedNode, pControl);
				pControl.Visible = true;
			}
			Logger.Debug("");
		}
		
		#endregion

		/// <summary>
		/// Only runs when the preference allows it and the one-shot ResetReader setting equals 1.
		/// The setting and the stored mode/port are cleared before use, so each request is tried at
		/// most once. A reset is attempted only when the reader supports a USB reset and the
		/// process runs as admin; otherwise it returns silently.
		/// </summary>
		void ElevateAndResetReader(Uac uac)
		{
			if ((Preferences.ReaderResetOnApplicationDemand()) && (AppConfig.ReadSettingInt("ResetReader", 0) == 1))
			{
				AppConfig.WriteSettingInt("ResetReader", 0);

				string mode = AppConfig.ReadSettingString("CurrentReaderMode", "");
				string port = AppConfig.ReadSettingString("CurrentReaderPort", "");

				AppConfig.WriteSettingString("CurrentReaderMode", "");
				AppConfig.WriteSettingString("CurrentReaderPort", "");

				if (String.IsNullOrEmpty(mode))
					return;

				Reader reader = Reader.Create(ProjectFile.ModeFromText(mode), port);

				if (reader == null)
					return;

				if (reader.SupportsUsbReset() && uac.IsRunAsAdmin())
				{
					// Reset without asking
					try
					{
						if (reader.UsbReset())
						{
							MessageBox.Show(this, T._("The reader has been reset") + ".");
						}
						else
						{
							MessageBox.Show(this, T._("MultiConf is not able to reset this reader") + ".\n" + T._("Please unplug/plug the reader to reset it manually") + ".");
						}
					}
					catch (Exception ex)
					{
						MessageBox.Show(this, T._("An exception has occured: {0}", ex.Message) + ".\n" + T._("MultiConf failed to reset the reader") + ".\n" + T._("Please unplug/plug the reader to reset it manually") + ".");
					}
				}
			}
		}

		/// <summary>
		/// Validate commits the focused control's value, with the watcher suspended during the
		/// commit. An invalid input only produces a message; callers carry on after it.
		/// </summary>
		void ValidateFormContent()
		{
			this.suspendWatcher = true;
			if (!this.Validate())
			{
				MessageBox.Show(this, T._("Please correct the invalid inputs") + ".");
			}
			this.suspendWatcher = false;
		}

		/// <summary>
		/// Validating when a menu opens commits pending edits before any menu command runs.
		/// </summary>
		void MenuStrip1MenuActivate(object sender, EventArgs e)
		{
			this.ValidateFormContent();
		}

		/// <summary>
		/// Any exception from Process.Start, such as no handler for the link, is ignored.
		/// </summary>
		private void ReaderDocumentationToolStripMenuItemClick(object sender, EventArgs e)
		{
			try
			{
				Process.Start("https://www.vendor.example/en/download/devdoc");
			}
			catch
			{ }
		}

		private void TemplatesDocumentationToolStripMenuItemClick(object sender, EventArgs e)
		{
			try
			{
				Process.Start("https://www.vendor.example/en/download/find/file/pma13205");
			}
			catch
			{ }
		}

		/// <summary>
		/// Does nothing while the link is hidden; it is only shown by OnUpdaterReady. Launch errors
		/// are ignored.
		/// </summary>
		private void LinkUpdateClick(object sender, EventArgs e)
		{
			if (linkUpdate.Visible)
			{
				try
				{
					Process.Start("https://www.vendor.example/en/download/find/file/sn14007");
				}
				catch
				{ }
			}
		}
		void ToolStripBtnHomeClick(object sender, EventArgs e)
		{
			goToWelcome();
		}
		void ToolStripBtnNewClick(object sender, EventArgs e)
		{
			newProject();
		}
		void ToolStripBtnOpenClick(object sender, EventArgs e)
		{
			OpenProjectFromMenu();
		}
		void ToolStripBtnSaveClick(object sender, EventArgs e)
		{
			SaveProjectFromMenu();
		}
		void ToolStripBtnSaveAsClick(object sender, EventArgs e)
		{
			saveAsProject();
		}
		void ToolStripBtnOptionsClick(object sender, EventArgs e)
		{
			openOptions();
		}

		private void ToolStripBtnEditModeClick(object sender, EventArgs e)
		{
			// MiEditCheckedChanged switches the mode
			miEdit.Checked = !miEdit.Checked;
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
		/// <summary>
		/// The native library must load and report its version before any reader is offered; on
		/// failure an error is shown and the method stops. The reader chooser is restricted to
		/// PC/SC. The shade stays on across both dialogs and is removed on every exit path.
		/// </summary>
		private void OpenTestTemplatesForm()
		{
			ShadowForm.Shade(this);

			try
			{
				Logger.Trace("Loading iwm2_simulator.dll");

				Iwm2OnPcsc.init();

				Logger.Trace("Library loaded, querying version");

				String vers = Iwm2OnPcsc.getVersionTextConst();
				Logger.Info("Loaded iwm2_simulator.dll version " + vers);
			}
			catch (Exception ex)
			{
				Logger.Error("Failed to load iwm2_simulator.dll");
				Logger.Error(ex.Message);
				MessageBox.Show(this, "The external library, required to test the templates, is missing or invalid. Please verify the program installation.", "Test Templates: not available",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				ShadowForm.Unshade();
				return;
			}

			SelectReaderForm selectReaderForm = new SelectReaderForm();
			selectReaderForm.Text = "Select a PC/SC reader to test the template";
			selectReaderForm.Mode = ProjectFile.Mode.PCSC;
			selectReaderForm.SupportedModes = new List<ProjectFile.Mode>();
			selectReaderForm.SupportedModes.Add(ProjectFile.Mode.PCSC);
			selectReaderForm.SetRefreshPcscNonEmpty(false);

			// Ask the user which reader to use!

			if (selectReaderForm.ShowDialog(this) != DialogResult.OK)
			{
				ShadowForm.Unshade();
				return;
			}

			TestTemplateForm testTemplateForm = new TestTemplateForm(selectReaderForm.deviceName,
				this.projectFile.Registers
				);

			testTemplateForm.ShowDialog(this);

			ShadowForm.Unshade();
		}

        /// <summary>
        /// The changelog is shown modeless, so Unshade runs right after it opens.
        /// </summary>
        private void changelogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShadowForm.Shade(this);

            Changelog changelog = new Changelog();
            changelog.Show();

            ShadowForm.Unshade();
        }
    }
}
