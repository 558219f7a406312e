/*
 * Downloads a configuration package next to the program and unpacks it into conf/.
 * BtnDownloadClick checks the folder, removes an old archive and starts an asynchronous download.
 * OnProgress moves the bar, and OnDownloaded unpacks the archive, deletes it and closes the
 * dialog. A failed download leaves the dialog open so the user can retry.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Forms;

using MultiConf.Classes;
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;

namespace MultiConf.Forms
{
	/// <summary>
	/// Offers a newer configuration package (published beside the versions file that AppUpdater
	/// reads), downloads it into the program's folder and unpacks it into conf/. OK: installed
	/// (the program must restart), Abort: don't ask again, Cancel: not now.
	/// </summary>
	public class UpdateConfigurationForm : Form
	{
		readonly string zipName;
		readonly Label lbMessage = new Label { Left = 12, Top = 12, Width = 416, Height = 60 };
		readonly ProgressBar progress = new ProgressBar { Left = 12, Top = 78, Width = 416, Height = 20 };
		readonly Button btnDownload = new Button { Text = T._("Download"), Left = 12, Top = 110, Width = 120 };
		readonly Button btnNever = new Button { Text = T._("Don't ask again"), Left = 160, Top = 110, Width = 120, DialogResult = DialogResult.Abort };
		readonly Button btnCancel = new Button { Text = T._("Cancel"), Left = 308, Top = 110, Width = 120, DialogResult = DialogResult.Cancel };
		/// <summary>
		/// Full path of the downloaded file; set when the download starts, then used by
		/// OnDownloaded to extract and delete it.
		/// </summary>
		string archive;

		public UpdateConfigurationForm(string newConfigurationZipName)
		{
			zipName = newConfigurationZipName;
			Text = T._("Configuration update");
			ClientSize = new System.Drawing.Size(440, 146);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = MinimizeBox = false;
			lbMessage.Text = T._("A new configuration package is available ({0}). Download and install it now?", zipName);
			btnDownload.Click += BtnDownloadClick;
			Controls.AddRange(new Control[] { lbMessage, progress, btnDownload, btnNever, btnCancel });
			AcceptButton = btnDownload;
			CancelButton = btnCancel;
		}

		static string ConfDirectory
		{
			get { return Path.Combine(AppUtils.BaseDirectory, "conf"); }
		}

		void BtnDownloadClick(object sender, EventArgs e)
		{
			// Stops before downloading when the files couldn't be unpacked anyway.
			if (!MultiConfUtils.CanWriteInDirectory(ConfDirectory))
			{
				MultiConfUtils.ShowError(Translations.CantWriteIntoDirectory.Replace("%s", ConfDirectory));
				return;
			}
			archive = Path.Combine(AppUtils.BaseDirectory, zipName);
			// An existing archive must be removed before the download; if that fails, nothing is
			// downloaded.
			if (File.Exists(archive) && !MultiConfUtils.DeleteFile(archive))
			{
				MultiConfUtils.ShowError(Translations.DownloadFileExistPleaseRemoveIt.Replace("%s", archive));
				return;
			}
			// While downloading, only Cancel stays active, so a second download can't start.
			btnDownload.Enabled = btnNever.Enabled = false;
			// As a relative URI, the package name replaces the last segment of the versions file's
			// address.
			string url = new Uri(new Uri(AppUpdater.VersionsUrl("multiconf")), zipName).ToString();
			Logger.Info("Downloading {0}", url);
			MultiConfUtils.DownloadFileAsync(url, archive, OnDownloaded, OnProgress);
		}

		void OnProgress(object sender, DownloadProgressChangedEventArgs e)
		{
			// Clamped because a ProgressBar throws when Value leaves its 0 to 100 range.
			progress.Value = Math.Max(0, Math.Min(100, e.ProgressPercentage));
		}

		void OnDownloaded(object sender, AsyncCompletedEventArgs e)
		{
			// The completion can come from another thread, so the handler runs again on the UI
			// thread before touching controls.
			if (InvokeRequired)
			{
				BeginInvoke(new Action<object, AsyncCompletedEventArgs>(OnDownloaded), sender, e);
				return;
			}
			if (e.Error != null || e.Cancelled)
			{
				// The partial file is removed and the buttons are re-enabled so the download can
				// be retried.
				MultiConfUtils.DeleteFile(archive);
				MultiConfUtils.ShowError(T._("There was an error while downloading the file: {0}", e.Error != null ? e.Error.Message : T._("cancelled")));
				btnDownload.Enabled = btnNever.Enabled = true;
				return;
			}
			lbMessage.Text = Translations.ExtractingNewConfigurationFile;
			progress.Value = 100;
			// Lets the new text paint before extraction blocks the UI thread.
			Application.DoEvents();
			bool extracted;
			try
			{
				extracted = MultiConfUtils.ExtractZipToDirectoryEx(archive, ConfDirectory);
			}
			catch (Exception ex)
			{
				Logger.Error("{0}: {1}", archive, ex.Message);
				extracted = false;
			}
			// Removed whether or not extraction worked.
			MultiConfUtils.DeleteFile(archive);
			if (!extracted)
			{
				MultiConfUtils.ShowError(Translations.ErrorWhileUnzipping);
				// Setting DialogResult closes the dialog.
				DialogResult = DialogResult.Cancel;
				return;
			}
			Logger.Info(Translations.NewConfigurationUpdated);
			DialogResult = DialogResult.OK;
		}
	}
}
