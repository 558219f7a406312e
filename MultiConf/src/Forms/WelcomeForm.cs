/*
 * Startup dialog where the user picks a recent project, a new project or a browsed file; the
 * choice comes back in Filename with DialogResult.OK. When first shown, it loads the recent list
 * and removes entries whose files no longer exist, both from the list and from the stored MRU.
 * Every radio or browse change goes through UpdateState, which enables the action button only when
 * the chosen option has a usable target.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using VeldaNix.LibCs.Windows;

namespace MultiConf.Forms
{
	public partial class WelcomeForm : Form
	{
		/// <summary>
		/// Set only by BtnActionClick: ":new" means create new, otherwise a file path. It stays
		/// null if the dialog is cancelled.
		/// </summary>
		public string Filename = null;
		private List<string> recentProjects;
		public WelcomeForm()
		{
			InitializeComponent();
		}
		
		void UpdateState()
		{
			lstbRecentProjects.Enabled = rdOpenRecent.Checked;
			btnBrowse.Enabled = rdBrowse.Checked;
			btnBrowse.Visible = rdBrowse.Checked;
			lblFullName.Enabled = rdBrowse.Checked;
			lblFullName.Visible = rdBrowse.Checked;
			
			if (rdOpenRecent.Checked)
			{
				btnAction.Enabled = (lstbRecentProjects.SelectedIndex >= 0);
			}
			else if (rdBrowse.Checked)
			{
				// Browse mode requires the chosen path to exist, so an empty label disables the
				// action.
				btnAction.Enabled = File.Exists(lblFullName.Text);
			}
			else if (rdCreateNew.Checked)
			{
				btnAction.Enabled = true;
			}
			else
			{
				btnAction.Enabled = false;
			}
		}

		void WelcomeShown(object sender, EventArgs e)
		{
			lblFullName.Text = "";
			
			AppMRU mru = new AppMRU(Application.ProductName);
			recentProjects = mru.getRecentItems();
			// With no stored entries, the designer default (Create New) stays selected.
			if (recentProjects.Count > 0)
			{
				foreach (string s in recentProjects)
				{
					try
					{
						if (File.Exists(s))
						{
							lstbRecentProjects.Items.Add(s);
						}
						else
						{
							VeldaNix.LibCs.Logger.Trace("Error: " + s + " does not exist anymore");
							mru.RemoveRecentFile(s);
						}
					}
					catch (Exception ex)
					{
						VeldaNix.LibCs.Logger.Error("Error: " + ex.ToString());
					}
				}
				
				if (lstbRecentProjects.Items.Count > 0)
				{
					rdOpenRecent.Checked = true;
					lstbRecentProjects.SelectedIndex = 0;
				}
				else
				{
					rdCreateNew.Checked = true;
				}
			}

			UpdateState();
		}
		
		void BtnBrowseClick(object sender, EventArgs e)
		{
			if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
			{
				lblFullName.Text = openFileDialog1.FileName;
			}
			
			UpdateState();
		}
		
		void RdCreateNewClick(object sender, EventArgs e)
		{
			UpdateState();
		}
		
		void RdCreateNewCheckedChanged(object sender, EventArgs e)
		{
			UpdateState();
		}
		
		void RdBrowseCheckedChanged(object sender, EventArgs e)
		{
			UpdateState();
			
			// Selecting Browse opens the file dialog right away, and BtnBrowseClick calls
			// UpdateState again afterwards.
			if (rdBrowse.Checked)
				BtnBrowseClick(sender, e);
		}
		
		void BtnActionClick(object sender, EventArgs e)
		{
			if (rdOpenRecent.Checked)
			{
				if (lstbRecentProjects.SelectedIndex < 0)
					return;
				
				Filename = lstbRecentProjects.SelectedItem.ToString();
			}
			else if (rdCreateNew.Checked)
			{
				Filename = ":new";
			}
			else if (rdBrowse.Checked)
			{
				Filename = lblFullName.Text;
				if (String.IsNullOrEmpty(Filename))
					return;
			}
			
			// Setting OK closes the modal dialog and replaces the Cancel result that the button's
			// own DialogResult property would give.
			DialogResult = DialogResult.OK;
		}
		
		void BtnCancelClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}
		
		void LstbRecentProjectsDoubleClick(object sender, EventArgs e)
		{
			if (rdOpenRecent.Checked)
			{
				if (lstbRecentProjects.SelectedIndex >= 0)
				{
					// A double-click follows the action path only when UpdateState has enabled the
					// button.
					if (btnAction.Enabled)
						BtnActionClick(sender, e);
				}
			}
		}
	}
}
