/*
 * Edits a template's output format byte or bytes as one of three families: hexadecimal, decimal or
 * string. ControlRenderValue rebuilds the OutputRawFormat and OutputAsciiFormat helpers for the
 * current type, decodes the stored TOF into a radio button and a list selection, then calls
 * ManageFields. ControlSaveValue encodes the controls back into TOF bytes and stores them with
 * TemplateSet. The list boxes and radio buttons share FieldChanged, which saves only once Prepared
 * is true.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VeldaNix.LibCs;

namespace MultiConf.Controls
{
    /// <summary>
    /// Output format of a template's data (parameter 1, TOF), shown inside the data templates.
    /// Hexadecimal and decimal store the format code of OutputRawFormat in the low nibble. A string
    /// is marked by bits 7-6 = 01: the low nibble is the length (0 = 16) and bit 4 means "longer
    /// than 16", with the maximum length in the second byte (OutputAsciiFormat).
    /// </summary>
    public class Iwm2ControlTemplatesOutputFormat : Iwm2ControlAbstract
    {
        private const byte TemplateTag = 1;
        /// <summary>
        /// Bits 7-6 = 01 mark a string; it is tested with the mask 0xC0.
        /// </summary>
        private const byte StringFlag = 0x40;

        private Panel pTitle;
        private Label lbTitle;
        private RadioButton rbHexadecimal;
        private RadioButton rbDecimal;
        private RadioButton rbString;
        private ComboBox cbHexadecimal;
        private ComboBox cbDecimal;
        private ComboBox cbString;
        private Label lbMaxLength;
        private NumericUpDown eMaxLength;

        /// <summary>
        /// Rebuilt on each render because the lists depend on the current type.
        /// </summary>
        private OutputRawFormat rawFormat;
        private OutputAsciiFormat asciiFormat;

        public Iwm2ControlTemplatesOutputFormat()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The string family is offered for every type except iso_15693, compared after trimming
        /// and lowering case; a null type keeps it.
        /// </summary>
        private bool HasString
        {
            get { return type == null || type.Trim().ToLower() != "iso_15693"; }
        }

        protected override void ControlRenderValue()
        {
            rawFormat = new OutputRawFormat(cbHexadecimal, cbDecimal, type);
            rawFormat.InitValues();
            asciiFormat = new OutputAsciiFormat(cbString, type);
            asciiFormat.InitValues();
            rbString.Visible = cbString.Visible = lbMaxLength.Visible = eMaxLength.Visible = HasString;

            byte[] tof = defines.TemplateGet(registers, template, TemplateTag, type);
            // With no stored TOF, the default byte 00 is decoded as a raw format.
            if (tof == null)
                tof = new byte[] { 0x00 };

            // All three lists are cleared so that only the family the decoding picks holds a
            // selection.
            cbHexadecimal.SelectedIndex = -1;
            cbDecimal.SelectedIndex = -1;
            cbString.SelectedIndex = -1;
            // Example: 0x45 & 0xC0 = 0x40 gives a string, while 0x03 gives 0x00 and goes to the
            // raw formats.
            if (HasString && (tof[0] & 0xC0) == StringFlag)
            {
                asciiFormat.SetIndexFromValue(tof, eMaxLength);
                rbString.Checked = true;
            }
            else
            {
                rawFormat.SetIndexFromValue(tof[0], 0x0F, rbDecimal, rbHexadecimal);
                // The hexadecimal family is chosen only when SetIndexFromValue put a selection
                // into its list.
                if (cbHexadecimal.SelectedIndex >= 0)
                    rbHexadecimal.Checked = true;
                else
                    rbDecimal.Checked = true;
            }
            ManageFields();
        }

        protected override void ControlSaveValue()
        {
            ManageFields();
            byte[] tof;
            if (rbString.Checked)
            {
                int index = cbString.SelectedIndex;
                // The seventeenth entry is the "longer than 16" case: bit 4 is set and a second
                // byte carries the maximum length, 0 to 255.
                if (index == 16)
                {
                    tof = new byte[] { (byte)(StringFlag | 0x10), (byte)eMaxLength.Value };
                }
                else
                {
                    // Entry i stands for length i + 1, masked to the low nibble, so index 4 gives
                    // 0x45 (length 5) and index 15 gives 0x40, where 0 means 16.
                    tof = new byte[] { (byte)(StringFlag | ((index + 1) & 0x0F)) };
                }
            }
            else if (rbHexadecimal.Checked)
            {
                tof = new byte[] { rawFormat.GetMaskFromIndex(cbHexadecimal.SelectedIndex, "hexa") };
            }
            else
            {
                tof = new byte[] { rawFormat.GetMaskFromIndex(cbDecimal.SelectedIndex, "dec") };
            }
            defines.TemplateSet(registers, template, TemplateTag, tof);
        }

        /// <summary>
        /// Only the chosen family's list is enabled, and it always holds a selection.
        /// </summary>
        private void ManageFields()
        {
            cbHexadecimal.Enabled = rbHexadecimal.Checked;
            cbDecimal.Enabled = rbDecimal.Checked;
            cbString.Enabled = rbString.Checked;
            if (rbHexadecimal.Checked && cbHexadecimal.SelectedIndex < 0 && cbHexadecimal.Items.Count > 0)
                cbHexadecimal.SelectedIndex = 0;
            if (rbDecimal.Checked && cbDecimal.SelectedIndex < 0 && cbDecimal.Items.Count > 0)
                cbDecimal.SelectedIndex = 0;
            if (rbString.Checked && cbString.SelectedIndex < 0 && cbString.Items.Count > 0)
                cbString.SelectedIndex = 0;
            // The maximum length matters only for the longer-than-16 string entry.
            eMaxLength.Enabled = rbString.Checked && cbString.SelectedIndex == 16;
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
            rbHexadecimal = new RadioButton();
            rbDecimal = new RadioButton();
            rbString = new RadioButton();
            cbHexadecimal = new ComboBox();
            cbDecimal = new ComboBox();
            cbString = new ComboBox();
            lbMaxLength = new Label();
            eMaxLength = new NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)eMaxLength).BeginInit();
            SuspendLayout();

            pTitle.BackColor = Color.FromArgb(174, 141, 128);
            pTitle.Dock = DockStyle.Top;
            pTitle.Height = 28;
            pTitle.Controls.Add(lbTitle);
            lbTitle.ForeColor = Color.White;
            lbTitle.AutoSize = true;
            lbTitle.Location = new Point(6, 5);
            lbTitle.Text = T._("Output format");

            rbHexadecimal.Text = T._("Hexadecimal");
            rbDecimal.Text = T._("Decimal");
            rbString.Text = T._("String");
            RadioButton[] radios = { rbHexadecimal, rbDecimal, rbString };
            ComboBox[] combos = { cbHexadecimal, cbDecimal, cbString };
            for (int i = 0; i < 3; i++)
            {
                radios[i].Location = new Point(12, 38 + 32 * i);
                radios[i].Size = new Size(140, 24);
                radios[i].CheckedChanged += FieldChanged;
                combos[i].DropDownStyle = ComboBoxStyle.DropDownList;
                combos[i].Location = new Point(160, 36 + 32 * i);
                combos[i].Size = new Size(300, 26);
                combos[i].SelectedIndexChanged += FieldChanged;
            }
            rbHexadecimal.Name = "rbHexadecimal";
            rbDecimal.Name = "rbDecimal";
            rbString.Name = "rbString";
            cbHexadecimal.Name = "cbHexadecimal";
            cbDecimal.Name = "cbDecimal";
            cbString.Name = "cbString";

            lbMaxLength.Text = T._("Maximum length");
            lbMaxLength.Location = new Point(160, 138);
            lbMaxLength.Size = new Size(140, 24);
            eMaxLength.Name = "eMaxLength";
            eMaxLength.Minimum = 0;
            eMaxLength.Maximum = 255;
            eMaxLength.Location = new Point(310, 136);
            eMaxLength.Size = new Size(80, 26);
            eMaxLength.ValueChanged += FieldChanged;

            Controls.Add(pTitle);
            Controls.AddRange(new Control[] { rbHexadecimal, cbHexadecimal, rbDecimal, cbDecimal, rbString, cbString, lbMaxLength, eMaxLength });
            Name = "Iwm2ControlTemplatesOutputFormat";
            Size = new Size(560, 172);
            ((System.ComponentModel.ISupportInitialize)eMaxLength).EndInit();
            ResumeLayout(false);
        }
    }
}
