/*
 * Edits how a template reads an identifier from a DesFire application: the identifier's format, an
 * optional prefix and the three-byte application ID. ControlRenderValue reads each stored setting
 * through defines.TemplateGet and sets the radio buttons, prefix box and AID spinner from it.
 * ControlSaveValue turns the controls back into byte arrays and writes them with
 * defines.TemplateSet. Each edit, each radio toggle and the control's own Validating event call
 * SaveValue, so the template is rewritten after every change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using VeldaNix.LibCs;

namespace MultiConf.Controls
{
    public class Iwm2ControlTemplateDesfireID : Iwm2ControlTemplateAbstract
    {
        /// <summary>
        /// Setting numbers passed to TemplateGet and TemplateSet to choose which stored value of
        /// the template is read or written.
        /// </summary>
        private const byte TPL_DESFIRE_ID_TYPE = 1;
        private const byte TPL_DESFIRE_ID_PREFIX = 2;
        private const byte TPL_DESFIRE_ID_LOC = 3;

        /// <summary>
        /// One-byte codes stored under TPL_DESFIRE_ID_TYPE, one for each format radio button;
        /// ControlRenderValue shows ID_TYPE_HEX_LSB and any unknown code as the direct hexadecimal
        /// choice.
        /// </summary>
        private const byte ID_TYPE_INTEGER = 14;
        private const byte ID_TYPE_HEX_LSB = 15;
        private const byte ID_TYPE_HEX_MSB = 207;

        private IContainer components;
        private NumericUpDown eAid;
        private Panel pApdus;
        private Label label12;
        private Label label11;
        private Label label17;
        private Panel pTitle;
        private Label label19;
        private Panel panel3;
        private Label label1;
        private RadioButton rbDecimal;
        private RadioButton rbHexadecimalDirect;
        private Label label3;
        private Label lbPrefix;
        private TextBox ePrefix;
        private RadioButton rbHexadecimalInverted;
        private Iwm2ControlTemplatesDesfireAuth iwm2ControlTemplateDesfireAuth1;
        private Panel panel1;

        #region Control init and finalize
        public Iwm2ControlTemplateDesfireID()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// eAid is hexadecimal with a maximum of 16777215 (0xFFFFFF), so its text never exceeds six
        /// hex digits, the three bytes saved as the AID. rbHexadecimalDirect is checked before its
        /// CheckedChanged handler is attached, so building the layout does not trigger a save.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Iwm2ControlTemplateDesfireID));
            eAid = new NumericUpDown();
            pApdus = new Panel();
            label12 = new Label();
            label11 = new Label();
            label17 = new Label();
            pTitle = new Panel();
            label19 = new Label();
            panel3 = new Panel();
            label1 = new Label();
            rbDecimal = new RadioButton();
            rbHexadecimalDirect = new RadioButton();
            label3 = new Label();
            lbPrefix = new Label();
            ePrefix = new TextBox();
            rbHexadecimalInverted = new RadioButton();
            iwm2ControlTemplateDesfireAuth1 = new Iwm2ControlTemplatesDesfireAuth();
            panel1 = new Panel();
            ((ISupportInitialize)eAid).BeginInit();
            pApdus.SuspendLayout();
            pTitle.SuspendLayout();
            panel3.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // eAid
            eAid.Hexadecimal = true;
            resources.ApplyResources(eAid, "eAid");
            eAid.Maximum = 16777215;
            eAid.Name = "eAid";
            eAid.ValueChanged += new EventHandler(eAid_ValueChanged);
            // pApdus
            pApdus.Controls.Add(eAid);
            pApdus.Controls.Add(label12);
            pApdus.Controls.Add(label11);
            pApdus.Controls.Add(label17);
            resources.ApplyResources(pApdus, "pApdus");
            pApdus.Name = "pApdus";
            // label12
            resources.ApplyResources(label12, "label12");
            label12.ForeColor = Color.FromArgb(216, 10, 29);
            label12.Name = "label12";
            // label11
            resources.ApplyResources(label11, "label11");
            label11.Name = "label11";
            // label17
            resources.ApplyResources(label17, "label17");
            label17.Name = "label17";
            // pTitle
            pTitle.BackColor = Color.FromArgb(174, 141, 128);
            pTitle.Controls.Add(label19);
            resources.ApplyResources(pTitle, "pTitle");
            pTitle.Name = "pTitle";
            // label19
            resources.ApplyResources(label19, "label19");
            label19.ForeColor = Color.White;
            label19.Name = "label19";
            // panel3
            panel3.BackColor = Color.FromArgb(174, 141, 128);
            panel3.Controls.Add(label1);
            resources.ApplyResources(panel3, "panel3");
            panel3.Name = "panel3";
            // label1
            resources.ApplyResources(label1, "label1");
            label1.ForeColor = Color.White;
            label1.Name = "label1";
            // rbDecimal
            resources.ApplyResources(rbDecimal, "rbDecimal");
            rbDecimal.Name = "rbDecimal";
            rbDecimal.UseVisualStyleBackColor = true;
            rbDecimal.CheckedChanged += new EventHandler(rbDecimal_CheckedChanged);
            // rbHexadecimalDirect
            resources.ApplyResources(rbHexadecimalDirect, "rbHexadecimalDirect");
            rbHexadecimalDirect.Checked = true;
            rbHexadecimalDirect.Name = "rbHexadecimalDirect";
            rbHexadecimalDirect.TabStop = true;
            rbHexadecimalDirect.UseVisualStyleBackColor = true;
            rbHexadecimalDirect.CheckedChanged += new EventHandler(rbHexadecimal_CheckedChanged);
            // label3
            resources.ApplyResources(label3, "label3");
            label3.ForeColor = Color.FromArgb(216, 10, 29);
            label3.Name = "label3";
            // lbPrefix
            resources.ApplyResources(lbPrefix, "lbPrefix");
            lbPrefix.Name = "lbPrefix";
            // ePrefix
            resources.ApplyResources(ePrefix, "ePrefix");
            ePrefix.Name = "ePrefix";
            ePrefix.KeyUp += new KeyEventHandler(ePrefix_KeyUp);
            // rbHexadecimalInverted
            resources.ApplyResources(rbHexadecimalInverted, "rbHexadecimalInverted");
            rbHexadecimalInverted.Name = "rbHexadecimalInverted";
            rbHexadecimalInverted.UseVisualStyleBackColor = true;
            rbHexadecimalInverted.CheckedChanged += new EventHandler(rbHexadecimalInverted_CheckedChanged);
            // iwm2ControlTemplateDesfireAuth1
            iwm2ControlTemplateDesfireAuth1.BackColor = Color.White;
            resources.ApplyResources(iwm2ControlTemplateDesfireAuth1, "iwm2ControlTemplateDesfireAuth1");
            iwm2ControlTemplateDesfireAuth1.Name = "iwm2ControlTemplateDesfireAuth1";
            // panel1
            panel1.Controls.Add(ePrefix);
            panel1.Controls.Add(rbHexadecimalInverted);
            panel1.Controls.Add(rbHexadecimalDirect);
            panel1.Controls.Add(label3);
            panel1.Controls.Add(rbDecimal);
            panel1.Controls.Add(lbPrefix);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // Iwm2ControlTemplateDesfireID
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panel1);
            Controls.Add(panel3);
            Controls.Add(iwm2ControlTemplateDesfireAuth1);
            Controls.Add(pApdus);
            Controls.Add(pTitle);
            Name = "Iwm2ControlTemplateDesfireID";
            Validating += new CancelEventHandler(Iwm2ControlTemplateDesfireIDValidating);
            ((ISupportInitialize)eAid).EndInit();
            pApdus.ResumeLayout(false);
            pApdus.PerformLayout();
            pTitle.ResumeLayout(false);
            pTitle.PerformLayout();
            panel3.ResumeLayout(false);
            panel3.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }
        #endregion

        #region Render and save actions
        protected override void ControlRenderValue()
        {
            Logger.Debug("DesfireID:RenderValue");

            // Checking a radio button below raises its CheckedChanged handler, which calls
            // SaveValue while rendering is still under way.
            byte[] val = defines.TemplateGet(registers, template, TPL_DESFIRE_ID_TYPE, type);
            Logger.Debug("TOF={0}", BinConvert.ToHex(val));
            // An unset type (a fresh template) shows the default, hexadecimal.
            switch ((val != null) ? val[0] : (byte)0)
            {
                case ID_TYPE_INTEGER:
                    rbDecimal.Checked = true;
                    break;

                case ID_TYPE_HEX_MSB:
                    rbHexadecimalInverted.Checked = true;
                    break;

                default:
                    rbHexadecimalDirect.Checked = true;
                    break;
            }
            
            byte[] loc = defines.TemplateGet(registers, template, TPL_DESFIRE_ID_LOC, type);
            Logger.Debug("LOC={0}", BinConvert.ToHex(loc));
            // The AID is stored big-endian in exactly three bytes, so {0x12, 0x34, 0x56} gives
            // 0x123456. Any other length, or a value outside the spinner's range, leaves eAid
            // unchanged.
            if ((loc != null) && (loc.Length == 3))
            {
                ulong aid = (ulong)(loc[0] << 16 | loc[1] << 8 | loc[2]);
                if (aid >= eAid.Minimum && aid <= eAid.Maximum)
                    eAid.Value = aid;
            }
            
            byte[] pfx = defines.TemplateGet(registers, template, TPL_DESFIRE_ID_PREFIX, type);
            Logger.Debug("PFX={0}", BinConvert.ToHex(pfx));
            ePrefix.Text = defines.ToFormatString(pfx, 16);
        }

        protected override void ControlSaveValue()
        {
            Logger.Debug("DesfireID:SaveValue");

            byte[] val = new byte[1];
            if (rbHexadecimalDirect.Checked) val[0] = ID_TYPE_HEX_LSB;
            else if (rbHexadecimalInverted.Checked) val[0] = ID_TYPE_HEX_MSB;
            else if (rbDecimal.Checked) val[0] = ID_TYPE_INTEGER;
            defines.TemplateSet(registers, template, TPL_DESFIRE_ID_TYPE, val);

            defines.TemplateSet(registers, template, TPL_DESFIRE_ID_PREFIX, defines.FromFormatString(ePrefix.Text, 16));

            byte[] aid_bytes = new byte[3];
            byte[] aid_hex;
            // The spinner's hex text has no leading zeros, so an odd digit count is padded with
            // one "0" to make whole bytes: "ABC" becomes "0ABC", which parses to {0x0A, 0xBC}.
            if (eAid.Text.Length % 2 == 0)
                aid_hex = BinConvert.HexToBytes(eAid.Text);
            else
                aid_hex = BinConvert.HexToBytes("0" + eAid.Text);
            // Shorter results are right-aligned with leading zero bytes to keep the big-endian
            // order that ControlRenderValue reads: {0x0A, 0xBC} is saved as {0x00, 0x0A, 0xBC}.
            if (aid_hex.Length < 2)
            {
                aid_bytes[0] = 0;
                aid_bytes[1] = 0;
                aid_bytes[2] = aid_hex[0];
            }
            else if (aid_hex.Length < 3)
            {
                aid_bytes[0] = 0;
                aid_bytes[1] = aid_hex[0];
                aid_bytes[2] = aid_hex[1];
            }
            else if (aid_hex.Length == 3)
            {
                aid_bytes[0] = aid_hex[0];
                aid_bytes[1] = aid_hex[1];
                aid_bytes[2] = aid_hex[2];
            }
            else
            {
                // More than three bytes cannot be stored, so the user is told and the AID is
                // written as all zeros.
                MessageBox.Show(this, T._("Invalid DesFire AID"), T._("Please correct your inputs"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                aid_bytes[0] = 0;
                aid_bytes[1] = 0;
                aid_bytes[2] = 0;
            }
            defines.TemplateSet(registers, template, TPL_DESFIRE_ID_LOC, aid_bytes);
        }
        #endregion

        #region User actions
        private void Iwm2ControlTemplateDesfireIDValidating(object sender, CancelEventArgs e)
        {
            SaveValue();
        }

        private void rbHexadecimal_CheckedChanged(object sender, EventArgs e)
        {
            SaveValue();
        }

        private void rbDecimal_CheckedChanged(object sender, EventArgs e)
        {
            SaveValue();
        }

        private void rbHexadecimalInverted_CheckedChanged(object sender, EventArgs e)
        {
            SaveValue();
        }

        /// <summary>
        /// Saves on every key release, so the stored prefix follows the text box as it is typed.
        /// </summary>
        private void ePrefix_KeyUp(object sender, KeyEventArgs e)
        {
            SaveValue();
        }

        private void eAid_ValueChanged(object sender, EventArgs e)
        {
            SaveValue();
        }
        #endregion
    }
}
