/*
 * Shows the reader reset mode and interface language stored through Classes.Preferences as radio
 * buttons, and writes the chosen ones back on OK. On Load, the reset group is hidden on Windows
 * versions below major 6, then LoadPreferences records the starting mode and language and checks
 * the matching buttons. SavePreferences maps the checked buttons back to Preferences setters. It
 * then compares the stored values with the starting ones to set needToChangeLanguage and
 * needToRestart, which the caller reads once the dialog has closed. Cancel saves nothing, but
 * LoadPreferences may already have changed the stored mode for a user outside the administrators
 * group.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;
using VeldaNix.LibCs.Windows.Forms;

namespace MultiConf.Forms
{
    /// <summary>
    /// Dialog for the reader reset mode and interface language. After OK, needToRestart and
    /// needToChangeLanguage tell the caller what follow-up the new settings need.
    /// </summary>
    public class PreferencesForm : Form
    {
        /// <summary>
        /// Set by LoadPreferences and compared with the stored language after saving to decide
        /// needToChangeLanguage.
        /// </summary>
        private string initialLanguage = "";
        /// <summary>
        /// Read before LoadPreferences can switch a non-admin user away from automatic, so it holds
        /// the mode as it was before the dialog opened.
        /// </summary>
        private int initialResetMode;
        /// <summary>
        /// Both flags start false, and only SavePreferences sets them, and only to true.
        /// </summary>
        public bool needToRestart;
        public bool needToChangeLanguage;
        private IContainer components;
        private Label lbResetPrompt;
        private RadioButton rdUserReset;
        private RadioButton rdApplicationPrompt;
        private RadioButton rdAppStartElevated;
        private GroupBox groupBoxReset;
        private Button btnOk;
        private Button btnCancel;
        private GroupBox groupBoxLanguage;
        private RadioButton rbLangAutomatic;
        private RadioButton rbLangFrench;
        private RadioButton rbLangEnglish;

        /// <summary>
        /// Preferences is not read here. Reading waits for the Load event.
        /// </summary>
        public PreferencesForm()
        {
            InitializeComponent();
        }

        private void LoadPreferences()
        {
            // The starting values are kept so SavePreferences can tell whether anything changed.
            initialResetMode = Classes.Preferences.GetResetMode();
            initialLanguage = Classes.Preferences.GetProgramLanguage();

            // Accès aux réglages administrateurs
            var uac = new Uac();

            // Users outside the administrators group cannot pick the elevated mode. A stored
            // automatic mode is switched to user reset at once, even if the dialog is later
            // cancelled.
            if (!uac.IsUserInAdminGroup())
            {
                // The elevated option stays visible but cannot be chosen, and its text is replaced
                // with the translated reason.
                rdAppStartElevated.Enabled = false;
                rdAppStartElevated.Text = T._("Elevation is not available (current user is not a member of the 'administrators' group)") + ".";
                if (Classes.Preferences.ReaderResetAutomatic())
                {
                    Classes.Preferences.SetReaderResetByUser();
                }
            }

            // Clear all three first so exactly one ends up checked. Any mode that is neither user
            // nor on-demand is shown as elevated.
            rdUserReset.Checked = rdApplicationPrompt.Checked = rdAppStartElevated.Checked = false;

            if (Classes.Preferences.ReaderResetByUser())
            {
                rdUserReset.Checked = true;
            }
            else if (Classes.Preferences.ReaderResetOnApplicationDemand())
            {
                rdApplicationPrompt.Checked = true;
            }
            else
            {
                rdAppStartElevated.Checked = true;
            }

            rbLangFrench.Checked = rbLangEnglish.Checked = rbLangAutomatic.Checked = false;

            // Only "en" and "fr" select a fixed language; every other stored value shows as
            // automatic.
            switch (initialLanguage)
            {
                case "en":
                    rbLangEnglish.Checked = true;
                    break;
                case "fr":
                    rbLangFrench.Checked = true;
                    break;
                default:
                    rbLangAutomatic.Checked = true;
                    break;
            }
        }

        private void SavePreferences()
        {
            // Any reset choice other than user or on-demand is saved as automatic, which matches
            // LoadPreferences showing every other stored mode as elevated.
            if (rdUserReset.Checked)
            {
                Classes.Preferences.SetReaderResetByUser();
            }
            else if (rdApplicationPrompt.Checked)
            {
                Classes.Preferences.SetReaderResetOnApplicationDemand();
            }
            else
            {
                Classes.Preferences.SetReaderResetAutomatic();
            }

            // English and French store their codes. The automatic button, or no language checked,
            // falls to the last branch.
            if (rbLangEnglish.Checked)
            {
                Classes.Preferences.SetProgramLanguage("en");
            }
            else if (rbLangFrench.Checked)
            {
                Classes.Preferences.SetProgramLanguage("fr");
            }
            else
            {
                Classes.Preferences.SetProgramLanguage("");
            }

            // Compare with what Preferences returns after saving, so the check uses the stored
            // value.
            if (initialLanguage != Classes.Preferences.GetProgramLanguage())
            {
                needToChangeLanguage = true;
            }

            // A restart is flagged only when the mode changed and the new mode is automatic.
            // Moving away from automatic sets no flag.
            if (initialResetMode != Classes.Preferences.GetResetMode())
            {
                // For example, going from user reset to elevated changes the mode to automatic and
                // sets needToRestart, while going from elevated back to user leaves it false.
                if (Classes.Preferences.ReaderResetAutomatic())
                {
                    needToRestart = true;
                }
            }
        }

        private void BtnOkClick(object sender, EventArgs e)
        {
            // Save first, because setting DialogResult closes the dialog and the caller then reads
            // the flags.
            SavePreferences();
            DialogResult = DialogResult.OK;
        }

        private void BtnCancelClick(object sender, EventArgs e)
        {
            // No save runs, so both flags keep their current values.
            DialogResult = DialogResult.Cancel;
        }

        private void PreferencesFormLoad(object sender, EventArgs e)
        {
            // The reset options are hidden when the Windows major version is below 6. The stored
            // mode is still loaded, and saved again on OK.
            if (Environment.OSVersion.Version.Major < 6)
            {
                groupBoxReset.Visible = false;
            }

            LoadPreferences();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Unlike btnCancel, btnOk gets no DialogResult here. OK closes the dialog only through
        /// BtnOkClick, after SavePreferences has run.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreferencesForm));
            btnCancel = new System.Windows.Forms.Button();
            btnOk = new System.Windows.Forms.Button();
            groupBoxReset = new System.Windows.Forms.GroupBox();
            rdAppStartElevated = new System.Windows.Forms.RadioButton();
            rdApplicationPrompt = new System.Windows.Forms.RadioButton();
            rdUserReset = new System.Windows.Forms.RadioButton();
            lbResetPrompt = new System.Windows.Forms.Label();
            groupBoxLanguage = new System.Windows.Forms.GroupBox();
            rbLangFrench = new System.Windows.Forms.RadioButton();
            rbLangEnglish = new System.Windows.Forms.RadioButton();
            rbLangAutomatic = new System.Windows.Forms.RadioButton();
            groupBoxReset.SuspendLayout();
            groupBoxLanguage.SuspendLayout();
            SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(BtnCancelClick);
            // 
            // btnOk
            // 
            resources.ApplyResources(btnOk, "btnOk");
            btnOk.Name = "btnOk";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(BtnOkClick);
            // 
            // groupBoxReset
            // 
            resources.ApplyResources(groupBoxReset, "groupBoxReset");
            groupBoxReset.Controls.Add(rdAppStartElevated);
            groupBoxReset.Controls.Add(rdApplicationPrompt);
            groupBoxReset.Controls.Add(rdUserReset);
            groupBoxReset.Controls.Add(lbResetPrompt);
            groupBoxReset.Name = "groupBoxReset";
            groupBoxReset.TabStop = false;
            // 
            // rdAppStartElevated
            // 
            resources.ApplyResources(rdAppStartElevated, "rdAppStartElevated");
            rdAppStartElevated.Name = "rdAppStartElevated";
            rdAppStartElevated.TabStop = true;
            rdAppStartElevated.UseVisualStyleBackColor = true;
            // 
            // rdApplicationPrompt
            // 
            resources.ApplyResources(rdApplicationPrompt, "rdApplicationPrompt");
            rdApplicationPrompt.Name = "rdApplicationPrompt";
            rdApplicationPrompt.TabStop = true;
            rdApplicationPrompt.UseVisualStyleBackColor = true;
            // 
            // rdUserReset
            // 
            resources.ApplyResources(rdUserReset, "rdUserReset");
            rdUserReset.Name = "rdUserReset";
            rdUserReset.TabStop = true;
            rdUserReset.UseVisualStyleBackColor = true;
            // 
            // lbResetPrompt
            // 
            resources.ApplyResources(lbResetPrompt, "lbResetPrompt");
            lbResetPrompt.Name = "lbResetPrompt";
            // 
            // groupBoxLanguage
            // 
            resources.ApplyResources(groupBoxLanguage, "groupBoxLanguage");
            groupBoxLanguage.Controls.Add(rbLangFrench);
            groupBoxLanguage.Controls.Add(rbLangEnglish);
            groupBoxLanguage.Controls.Add(rbLangAutomatic);
            groupBoxLanguage.Name = "groupBoxLanguage";
            groupBoxLanguage.TabStop = false;
            // 
            // rbLangFrench
            // 
            resources.ApplyResources(rbLangFrench, "rbLangFrench");
            rbLangFrench.Name = "rbLangFrench";
            rbLangFrench.TabStop = true;
            rbLangFrench.UseVisualStyleBackColor = true;
            // 
            // rbLangEnglish
            // 
            resources.ApplyResources(rbLangEnglish, "rbLangEnglish");
            rbLangEnglish.Name = "rbLangEnglish";
            rbLangEnglish.TabStop = true;
            rbLangEnglish.UseVisualStyleBackColor = true;
            // 
            // rbLangAutomatic
            // 
            resources.ApplyResources(rbLangAutomatic, "rbLangAutomatic");
            rbLangAutomatic.Name = "rbLangAutomatic";
            rbLangAutomatic.TabStop = true;
            rbLangAutomatic.UseVisualStyleBackColor = true;
            // 
            // PreferencesForm
            // 
            AcceptButton = btnOk;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnCancel;
            Controls.Add(groupBoxLanguage);
            Controls.Add(groupBoxReset);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PreferencesForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            Load += new EventHandler(PreferencesFormLoad);
            groupBoxReset.ResumeLayout(false);
            groupBoxReset.PerformLayout();
            groupBoxLanguage.ResumeLayout(false);
            groupBoxLanguage.PerformLayout();
            ResumeLayout(false);
        }
    }
}
