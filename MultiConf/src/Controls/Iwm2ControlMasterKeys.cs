/*
 * Chooses between the product's keyset and the project's own authentication and signature keys.
 * ControlRenderValue shows the keyset option and fills the check box and both key boxes from the
 * Project. Each edit goes through FieldChanged to ControlSaveValue once Prepared is true, which
 * writes valid keys into the Project or drops them when the box is unchecked. Without a Project
 * the page shows its state but changes nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MultiConf.Classes;
using VeldaNix.LibCs;

namespace MultiConf.Controls
{
    /// <summary>
    /// NortaVex keys page: the project's own authentication and signature keys (16 bytes each,
    /// the [keys] auth/sign entries of the project file, ProjectFile.CustomAuthKey/CustomSignKey).
    /// Without them the product's keyset (option "secret-keyset-file") is used. A key that is not
    /// 32 hex digits is marked and not stored.
    /// </summary>
    public class Iwm2ControlMasterKeys : Iwm2ControlAbstract
    {
        private Panel pTitle;
        private Label lbTitle;
        private Label lbKeyset;
        private CheckBox cbCustomKeys;
        private Label lbAuthKey;
        private TextBox eAuthKey;
        private Label lbSignKey;
        private TextBox eSignKey;

        /// <summary>
        /// The project whose keys the page shows; set before Prepare.
        /// </summary>
        public ProjectFile Project { get; set; }

        public Iwm2ControlMasterKeys()
        {
            InitializeComponent();
        }

        protected override void ControlRenderValue()
        {
            string keyset = GetOption("secret-keyset-file");
            // An empty option value is shown as "(none)".
            lbKeyset.Text = string.Format(T._("Product keyset: {0}"), keyset == "" ? T._("(none)") : keyset);

            byte[] auth = (Project != null) ? Project.CustomAuthKey : null;
            byte[] sign = (Project != null) ? Project.CustomSignKey : null;
            // Without a project there is nowhere to store keys, so the choice can't be made.
            cbCustomKeys.Enabled = (Project != null);
            // Checked when either key is present, so a project with only a signature key still
            // shows its own keys.
            cbCustomKeys.Checked = (auth != null || sign != null);
            eAuthKey.Text = BinConvert.ToHex(auth);
            eSignKey.Text = BinConvert.ToHex(sign);
            eAuthKey.BackColor = eSignKey.BackColor = SystemColors.Window;
            eAuthKey.Enabled = eSignKey.Enabled = cbCustomKeys.Checked;
        }

        /// <summary>
        /// Returns the 16 bytes typed in the box, or null after marking it red; 32 hex digits give
        /// 16 bytes, while 30 digits or an empty box are refused.
        /// </summary>
        private static byte[] ReadKey(TextBox box)
        {
            byte[] key = BinConvert.ParseHex(box.Text);
            bool ok = (key != null && key.Length == 16);
            box.BackColor = ok ? SystemColors.Window : Color.Red;
            return ok ? key : null;
        }

        protected override void ControlSaveValue()
        {
            // Runs before the Project check, so the boxes follow the check box even without a
            // project.
            eAuthKey.Enabled = eSignKey.Enabled = cbCustomKeys.Checked;
            if (Project == null)
                return;

            if (!cbCustomKeys.Checked)
            {
                eAuthKey.BackColor = eSignKey.BackColor = SystemColors.Window;
                // Only keys set before are dropped, so looking at the page changes nothing.
                if (Project.CustomAuthKey != null)
                    Project.CustomAuthKey = null;
                if (Project.CustomSignKey != null)
                    Project.CustomSignKey = null;
                return;
            }

            // Each key is checked on its own: a valid authentication key is stored even while the
            // signature box is red.
            byte[] auth = ReadKey(eAuthKey);
            byte[] sign = ReadKey(eSignKey);
            // An invalid key leaves the project's stored one as it was, and an unchanged key isn't
            // assigned again. Ticking the box with both fields empty marks both red and stores
            // nothing.
            if (auth != null && !BinUtils.Equals(auth, Project.CustomAuthKey))
                Project.CustomAuthKey = auth;
            if (sign != null && !BinUtils.Equals(sign, Project.CustomSignKey))
                Project.CustomSignKey = sign;
        }

        private void FieldChanged(object sender, EventArgs e)
        {
            if (Prepared)
                SaveValue();
        }

        private void InitializeComponent()
        {
            pTitle = new Panel();
            lbTitle = new Label();
            lbKeyset = new Label();
            cbCustomKeys = new CheckBox();
            lbAuthKey = new Label();
            eAuthKey = new TextBox();
            lbSignKey = new Label();
            eSignKey = new TextBox();
            SuspendLayout();

            pTitle.BackColor = Color.FromArgb(174, 141, 128);
            pTitle.Dock = DockStyle.Top;
            pTitle.Height = 28;
            pTitle.Controls.Add(lbTitle);
            lbTitle.ForeColor = Color.White;
            lbTitle.AutoSize = true;
            lbTitle.Location = new Point(6, 5);
            lbTitle.Text = T._("NortaVex keys");

            lbKeyset.Name = "lbKeyset";
            lbKeyset.Location = new Point(12, 40);
            lbKeyset.Size = new Size(540, 24);
            cbCustomKeys.Name = "cbCustomKeys";
            cbCustomKeys.Text = T._("Use the project's own keys");
            cbCustomKeys.Location = new Point(12, 70);
            cbCustomKeys.Size = new Size(400, 24);
            lbAuthKey.Text = T._("Authentication key");
            lbAuthKey.Location = new Point(32, 104);
            lbAuthKey.Size = new Size(160, 24);
            eAuthKey.Name = "eAuthKey";
            eAuthKey.MaxLength = 32;
            eAuthKey.CharacterCasing = CharacterCasing.Upper;
            eAuthKey.Location = new Point(200, 102);
            eAuthKey.Size = new Size(320, 26);
            lbSignKey.Text = T._("Signature key");
            lbSignKey.Location = new Point(32, 138);
            lbSignKey.Size = new Size(160, 24);
            eSignKey.Name = "eSignKey";
            eSignKey.MaxLength = 32;
            eSignKey.CharacterCasing = CharacterCasing.Upper;
            eSignKey.Location = new Point(200, 136);
            eSignKey.Size = new Size(320, 26);

            cbCustomKeys.CheckedChanged += FieldChanged;
            eAuthKey.TextChanged += FieldChanged;
            eSignKey.TextChanged += FieldChanged;

            Controls.Add(pTitle);
            Controls.AddRange(new Control[] { lbKeyset, cbCustomKeys, lbAuthKey, eAuthKey, lbSignKey, eSignKey });
            Name = "Iwm2ControlMasterKeys";
            Size = new Size(579, 180);
            ResumeLayout(false);
        }
    }
}
