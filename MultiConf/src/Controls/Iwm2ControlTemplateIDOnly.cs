/*
 * Shows a card identifier output format, stored as four template parameters, on a panel of radio
 * buttons, lists and a text box, and writes changes back. ControlRenderValue reads parameters 1, 3
 * and 4 as bytes and parameter 2 as base 16 text. It checks the matching buttons and list entries,
 * then ends with manageFields. Every input control is wired to a handler that calls SaveValue.
 * ControlSaveValue starts with manageFields, packs the controls into bytes and writes parameters 1
 * to 4 in that order. The bit tables in the two methods must stay exact inverses, and manageFields
 * holds the rule both rely on: only the checked format's size list has a selection, and position
 * buttons are checked only when a marker is chosen.
 */
namespace MultiConf.Controls
{
    using System;
    using System.Windows.Forms;
    using MultiConf.Properties;
    using VeldaNix.LibCs;
    using VeldaNix.LibCs.Windows.Forms;
    using VeldaNix.SmartReader.Config;

    /// <summary>
    /// Edits the output format of a card identifier as four template parameters. Parameter 1 packs
    /// byte order, padding, the ISO 14443-B choice and a format code. Parameter 2 is the prefix,
    /// parameter 3 the offset index, and parameter 4 packs the card type marker and its position.
    /// </summary>
    public class Iwm2ControlTemplateIDOnly : Iwm2ControlTemplateAbstract
    {
        /// <summary>
        /// Encodes the control state into the template. Example: byte order 10, right padding, PUPI
        /// and hexadecimal index 3 give 0x80 | 0x20 | 0x05 = 0xA5.
        /// </summary>
        protected override void ControlSaveValue()
        {
            // This must run first. It resets the disabled size list and picks or clears a marker
            // position, so the bytes below are built from a consistent state.
            manageFields();

            // Bits 7-6 hold byte order. With rbByteOrder00 checked they stay 00.
            byte format = 0;
            // The three byte order buttons share gByteOrder, so at most one is checked and the
            // else-if chain adds at most one pattern to bits 7-6.
            if (rbByteOrder10.Checked)
            {
                format |= 0x80;
            }
            else if (rbByteOrder11.Checked)
            {
                format |= 0xC0;
            }

            // Left padding leaves bit 5 clear, and ControlRenderValue reads a clear bit 5 as left,
            // so the two settings round-trip.
            if (rbPaddingRight.Checked)
            {
                format |= 0x20;
            }

            // Bit 4 set means ATQB. PUPI leaves it clear, which matches the designer default of
            // PUPI.
            if (rbIso14443BAtqB.Checked)
            {
                format |= 0x10;
            }

            // The low nibble holds the format code. Decimal index 1 encodes as 0x00, so it is also
            // what an unknown code reads back as. If no size is selected, the nibble stays 0 and
            // reads back as decimal index 1.
            if (rbDecimal.Checked)
            {
                // Example: decimal with index 2, the default manageFields picks, sets the nibble
                // to 0x0C. With byte order 00, left padding and PUPI, parameter 1 is then 0x0C.
                switch (cbDecimalSize.SelectedIndex)
                {
                    case 0:
                        format |= 0x0E;
                        break;

                    case 1:
                        format |= 0x00;
                        break;

                    case 2:
                        format |= 0x0C;
                        break;

                    case 3:
                        format |= 0x0D;
                        break;

                    default:
                        break;
                }
            }
            else if (rbHexadecimal.Checked)
            {
                // The code order does not follow the list order. ControlRenderValue must invert
                // this exact table. Code 0x07 has no list entry.
                switch (cbHexadecimalSize.SelectedIndex)
                {
                    // Index 0 takes the highest code, 0x0F, and ControlRenderValue maps 0x0F back
                    // to index 0.
                    case 0:
                        format |= 0x0F;
                        break;

                    case 1:
                        format |= 0x01;
                        break;

                    case 2:
                        format |= 0x03;
                        break;

                    case 3:
                        format |= 0x05;
                        break;

                    case 4:
                        // Indexes 4 to 6 give 0x02, 0x06 and 0x04, so neighbouring entries are not
                        // neighbouring codes. Reading back maps 0x02 to 4, 0x06 to 5 and 0x04 to
                        // 6.
                        format |= 0x02;
                        break;

                    case 5:
                        format |= 0x06;
                        break;

                    case 6:
                        format |= 0x04;
                        break;

                    case 7:
                        // From index 7 on, the code is the index plus one: indexes 7 to 10 give
                        // 0x08 to 0x0B.
                        format |= 0x08;
                        break;

                    case 8:
                        format |= 0x09;
                        break;

                    case 9:
                        format |= 0x0A;
                        break;

                    case 10:
                        format |= 0x0B;
                        break;

                    default:
                        break;
                }
            }

            // Bits 3-2 hold the position: 00 before, 01 between, 10 after. Bits 1-0 hold the
            // marker: 00 none, 01 number, 10 text. Example: between with text gives 0x04 | 0x02 =
            // 0x06. When the marker is none, manageFields has unchecked every position, so bits
            // 3-2 are 00.
            byte cardType = 0;
            if (rbCardTypeBetween.Checked)
            {
                cardType |= 0x04;
            }
            else if (rbCardTypeAfter.Checked)
            {
                cardType |= 0x08;
            }

            // Number and text share gbCardType with none, so at most one of bits 1-0 is set and
            // the value 0x03 is never written here.
            if (rbCardTypeNumber.Checked)
            {
                cardType |= 0x01;
            }
            else if (rbCardTypeText.Checked)
            {
                cardType |= 0x02;
            }

            // The writes are in parameter order. If one throws, the error is shown and the later
            // parameters keep their previous values, while the earlier ones are already written.
            try
            {
                this.defines.TemplateSet(this.registers, this.template, 1, format);
                // The prefix text is parsed in base 16.
                this.defines.TemplateSet(this.registers, this.template, 2, this.defines.FromFormatString(this.ePrefix.Text, 16));
                // A SelectedIndex of -1 becomes 0xFF after the unchecked byte cast.
                // ControlRenderValue then finds it beyond the item count and shows no selection.
                this.defines.TemplateSet(this.registers, this.template, 3, (byte)this.cbOffset.SelectedIndex);
                this.defines.TemplateSet(this.registers, this.template, 4, cardType);
            }
            catch (Exception E)
            {
                // The catch swallows the exception after showing it, so the handler that called
                // SaveValue sees a normal return.
                MessageBox.Show(this, T._("An exception has occured: {0}", E.Message));
            }
        }

        /// <summary>
        /// Decodes the template into the controls, mirroring ControlSaveValue.
        /// </summary>
        protected override void ControlRenderValue()
        {
            // Parameter 2 is not read here. It is read near the end with TemplateGet and shown as
            // base 16 text.
            byte format = this.defines.TemplateGetByte(this.registers, this.template, 1, this.type);
            byte offsetIndex = this.defines.TemplateGetByte(this.registers, this.template, 3, this.type);
            byte cardType = this.defines.TemplateGetByte(this.registers, this.template, 4, this.type);

            // The pattern 0x40 has no case, so no byte order button changes and the designer
            // default or previous choice stays checked.
            switch (format & 0xC0)
            {
                case 0x00:
                    this.rbByteOrder00.Checked = true;
                    break;

                case 0x80:
                    this.rbByteOrder10.Checked = true;
                    break;

                case 0xC0:
                    this.rbByteOrder11.Checked = true;
                    break;
            }

            // The mask leaves only 0x00 or 0x20, so the default label adds no case of its own.
            switch (format & 0x20)
            {
                case 0x00:
                default:
                    this.rbPaddingLeft.Checked = true;
                    break;

                case 0x20:
                    this.rbPaddingRight.Checked = true;
                    break;
            }

            switch (format & 0x10)
            {
                case 0x00:
                default:
                    this.rbIso14443BPupi.Checked = true;
                    break;

                case 0x10:
                    this.rbIso14443BAtqB.Checked = true;
                    break;
            }

            // Every nibble value maps to a list index, except 0x07. That sets hexadecimal with no
            // size, and the manageFields call at the end then selects index 3, which saves back as
            // 0x05.
            switch (format & 0x0F)
            {
                // All sixteen nibble values have their own case, so the default label never
                // decides anything. It only shares code with 0x00, decimal index 1.
                case 0x00:
                default:
                    this.rbDecimal.Checked = true;
                    this.cbDecimalSize.SelectedIndex = 1;
                    break;

                case 0x01:
                    // The other format's list keeps its previous selection at this point. The
                    // manageFields call at the end clears it to -1.
                    this.rbHexadecimal.Checked = true;
                    this.cbHexadecimalSize.SelectedIndex = 1;
                    break;

                case 0x02:
                    this.rbHexadecimal.Checked = true;
                    this.cbHexadecimalSize.SelectedIndex = 4;
                    break;

                case 0x03:
                    this.rbHexadecimal.Checked = true;
                    this.cbHexadecimalSize.SelectedIndex = 2;
                    break;

                case 0x04:
                    this.rbHexadecimal.Checked = true;
                    this.cbHexadecimalSize.SelectedIndex = 6;
                    break;

                case 0x05:
                    this.rbHexadecimal.Checked = true;
                    this.cbHexadecimalSize.SelectedIndex = 3;
                    break;

                case 0x06:
                    this.rbHexadecimal.Checked = true;
                    this.cbHexadecimalSize.SelectedIndex = 5;
                    break;

                case 0x07:
                    this.rbHexadecimal.Checked = true;
                    this.cbHexadecimalSize.SelectedIndex = -1;
                    break;

                case 0x08:
                    this.rbHexadecimal.Checked = true;
                    this.cbHexadecimalSize.SelectedIndex = 7;
                    break;

                case 0x09:
                    this.rbHexadecimal.Checked = true;
                    this.cbHexadecimalSize.SelectedIndex = 8;
                    break;

                case 0x0A:
                    this.rbHexadecimal.Checked = true;
                    this.cbHexadecimalSize.SelectedIndex = 9;
                    break;

                case 0x0B:
                    this.rbHexadecimal.Checked = true;
                    this.cbHexadecimalSize.SelectedIndex = 10;
                    break;

                case 0x0C:
                    this.rbDecimal.Checked = true;
                    this.cbDecimalSize.SelectedIndex = 2;
                    break;

                case 0x0D:
                    this.rbDecimal.Checked = true;
                    this.cbDecimalSize.SelectedIndex = 3;
                    break;

                case 0x0E:
                    this.rbDecimal.Checked = true;
                    this.cbDecimalSize.SelectedIndex = 0;
                    break;

                case 0x0F:
                    this.rbHexadecimal.Checked = true;
                    this.cbHexadecimalSize.SelectedIndex = 0;
                    break;
            }

            // An offset beyond the list (16 items) leaves the list unselected instead of throwing.
            if (offsetIndex < this.cbOffset.Items.Count)
            {
                // offsetIndex is a byte, so any stored value from 0 to 255 can arrive. Only 0 to
                // 15 select an entry directly.
                this.cbOffset.SelectedIndex = offsetIndex;
            }
            else
            {
                this.cbOffset.SelectedIndex = -1;
            }

            // The prefix is set before the final manageFields call. If a marker is decoded with no
            // position, the default position chosen there depends on this decoded prefix, not on
            // the previous text.
            this.ePrefix.Text = this.defines.ToFormatString(this.defines.TemplateGet(this.registers, this.template, 2, this.type), 16);

            // The pattern 0x0C has no case, so the position buttons keep their current state.
            switch (cardType & 0x0C)
            {
                case 0x00:
                    // Position bits 00 check before even when the marker is none. Example:
                    // parameter 4 of 0x00 checks before and none here, and the final manageFields
                    // unchecks before again.
                    this.rbCardTypeBefore.Checked = true;
                    break;

                case 0x04:
                    this.rbCardTypeBetween.Checked = true;
                    break;

                case 0x08:
                    this.rbCardTypeAfter.Checked = true;
                    break;
            }

            // The marker value 0x03 has no case either.
            switch (cardType & 0x03)
            {
                case 0x00:
                    // None is checked after the position, so the final manageFields sees it and
                    // clears the position buttons.
                    this.rbCardTypeNone.Checked = true;
                    break;

                case 0x01:
                    this.rbCardTypeNumber.Checked = true;
                    break;

                case 0x02:
                    this.rbCardTypeText.Checked = true;
                    break;
            }

            // This runs after all controls are set, so the defaults and the enabling below reflect
            // the decoded values.
            this.manageFields();
        }

        /// <summary>
        /// Keeps the dependent controls consistent. Only the size list of the chosen format is
        /// enabled and holds a selection. Position buttons are enabled only when a card type marker
        /// is chosen.
        /// </summary>
        private void manageFields()
        {
            // With the designer default of hexadecimal, the decimal list is disabled the first
            // time this runs.
            this.cbHexadecimalSize.Enabled = this.rbHexadecimal.Checked;
            this.cbDecimalSize.Enabled = this.rbDecimal.Checked;

            if (this.rbHexadecimal.Checked)
            {
                if (this.cbHexadecimalSize.SelectedIndex == -1)
                {
                    // The hexadecimal default is index 3, which encodes as 0x05.
                    this.cbHexadecimalSize.SelectedIndex = 3;
                }
            }
            else
            {
                // A change of SelectedIndex here raises that list's change event. Its handler
                // calls SaveValue again while the outer call is still running.
                this.cbHexadecimalSize.SelectedIndex = -1;
            }

            if (this.rbDecimal.Checked)
            {
                if (this.cbDecimalSize.SelectedIndex == -1)
                {
                    // The decimal default is index 2, which encodes as 0x0C.
                    this.cbDecimalSize.SelectedIndex = 2;
                }
            }
            else
            {
                // Clearing the list of the unchosen format means the display only ever shows a
                // size for the checked format.
                this.cbDecimalSize.SelectedIndex = -1;
            }

            // With marker none, no position applies. The else branch unchecks all three so bits
            // 3-2 of parameter 4 encode as 00.
            this.gbPrefixPosition.Enabled = !this.rbCardTypeNone.Checked;

            if (!this.rbCardTypeNone.Checked)
            {
                // A marker was chosen while no position is checked, which happens after leaving
                // none. An empty prefix defaults to before, otherwise to between.
                if (!(this.rbCardTypeBefore.Checked || this.rbCardTypeBetween.Checked || this.rbCardTypeAfter.Checked))
                {
                    // If the flag 1 of the parameter 4 is not clear, we switch to the good option
                    if (this.ePrefix.Text.Equals(""))
                    {
                        // Setting Checked raises the button's CheckedChanged, which calls
                        // SaveValue from inside manageFields.
                        this.rbCardTypeBefore.Checked = true;
                    }
                    else
                    {
                        this.rbCardTypeBetween.Checked = true;
                    }
                }
            }
            else
            {
                // We clear the flag 1 of the parameter 4
                this.rbCardTypeBefore.Checked = false;
                // Clicking cannot clear a radio button, so only code reaches the state with no
                // position checked. That is the state the block above detects when a marker is
                // chosen again.
                this.rbCardTypeBetween.Checked = false;
                this.rbCardTypeAfter.Checked = false;
            }

        }

        /// <summary>
        /// Sets up the controls. Every input control is wired to a handler that calls SaveValue on
        /// change.
        /// </summary>
        public Iwm2ControlTemplateIDOnly()
        {
            // The InitializeComponent() call is required for Windows Forms designer support.
            InitializeComponent();
        }

        /// <summary>
        /// Each option change saves at once, so the template follows the controls without an
        /// explicit apply step.
        /// </summary>
        void rbHexadecimal_CheckedChanged(object sender, EventArgs e)
        {
            // Checking a radio button unchecks its sibling, and both raise CheckedChanged, so one
            // click in a group leads to two SaveValue calls.
            this.SaveValue();
        }

        void RbByteOrder11CheckedChanged(object sender, EventArgs e)
        {
            this.SaveValue();
        }

        void CbDecimalSizeSelectedIndexChanged(object sender, EventArgs e)
        {
            // This is raised also when manageFields or ControlRenderValue sets the index in code,
            // not only when the user picks an entry.
            this.SaveValue();
        }

        void RbDecimalCheckedChanged(object sender, EventArgs e)
        {
            this.SaveValue();
        }

        void RbCardTypeNoneCheckedChanged(object sender, EventArgs e)
        {
            this.SaveValue();
        }

        void RbCardTypeNumberCheckedChanged(object sender, EventArgs e)
        {
            this.SaveValue();
        }

        void RbCardTypeTextCheckedChanged(object sender, EventArgs e)
        {
            this.SaveValue();
        }

        /// <summary>
        /// Also saves when focus leaves the panel. This covers prefix edits that raise no KeyUp,
        /// such as a mouse paste.
        /// </summary>
        void Iwm2ControlTemplateIDOnlyValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The Cancel flag is left as it is, so focus can leave even when saving reports an
            // error.
            this.SaveValue();
        }

        /// <summary>
        /// This list is hooked to SelectedValueChanged, unlike the decimal list, which uses
        /// SelectedIndexChanged.
        /// </summary>
        void CbHexadecimalSizeSelectedValueChanged(object sender, EventArgs e)
        {
            // This is also raised when manageFields clears the list to -1 after decimal is chosen.
            this.SaveValue();
        }

        void CbOffsetSelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected index is stored as it is in parameter 3, so the order of the list
            // entries defines the stored value.
            this.SaveValue();
        }

        void RbByteOrder00CheckedChanged(object sender, EventArgs e)
        {
            this.SaveValue();
        }

        void RbByteOrder10CheckedChanged(object sender, EventArgs e)
        {
            this.SaveValue();
        }

        void RbPaddingLeftCheckedChanged(object sender, EventArgs e)
        {
            this.SaveValue();
        }

        void RbPaddingRightCheckedChanged(object sender, EventArgs e)
        {
            this.SaveValue();
        }

        void RbIso14443BPupiCheckedChanged(object sender, EventArgs e)
        {
            this.SaveValue();
        }

        void RbIso14443BAtqBCheckedChanged(object sender, EventArgs e)
        {
            this.SaveValue();
        }

        void RbCardTypeBeforeCheckedChanged(object sender, EventArgs e)
        {
            // Before encodes as position bits 00, the same bits written when no position is
            // checked.
            this.SaveValue();
        }

        void RbCardTypeBetweenCheckedChanged(object sender, EventArgs e)
        {
            this.SaveValue();
        }

        void RbCardTypeAfterCheckedChanged(object sender, EventArgs e)
        {
            this.SaveValue();
        }

        /// <summary>
        /// The prefix saves after each key release, so the partial text is parsed on every
        /// keystroke.
        /// </summary>
        void EPrefixKeyUp(object sender, KeyEventArgs e)
        {
            // Keys that change no text, such as arrows, also save, and partial prefix text that
            // fails to parse shows the error box.
            this.SaveValue();
        }

        /// <summary>
        /// Dispose releases it only when it has been set.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// base.Dispose runs whether or not disposing is true. In the disposing case it also
        /// disposes the child controls created in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended on the panel, group boxes and the control while children are added,
        /// and resumed at the end. Texts, positions and list strings come from the resource file,
        /// so the code depends on list indexes, not on item text. Designer defaults are
        /// hexadecimal, byte order 00, left padding, PUPI and marker none. No size list has a
        /// designer selection.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Iwm2ControlTemplateIDOnly));
            this.panel1 = new System.Windows.Forms.Panel();
            this.pTitle = new System.Windows.Forms.Panel();
            this.label19 = new System.Windows.Forms.Label();
            this.gbPrefixPosition = new System.Windows.Forms.GroupBox();
            this.rbCardTypeAfter = new System.Windows.Forms.RadioButton();
            this.rbCardTypeBetween = new System.Windows.Forms.RadioButton();
            this.rbCardTypeBefore = new System.Windows.Forms.RadioButton();
            this.label4 = new System.Windows.Forms.Label();
            this.gbCardType = new System.Windows.Forms.GroupBox();
            this.rbCardTypeText = new System.Windows.Forms.RadioButton();
            this.rbCardTypeNumber = new System.Windows.Forms.RadioButton();
            this.rbCardTypeNone = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbPaddingLeft = new System.Windows.Forms.RadioButton();
            this.rbPaddingRight = new System.Windows.Forms.RadioButton();
            this.lbPrefix = new System.Windows.Forms.Label();
            this.cbOffset = new System.Windows.Forms.ComboBox();
            this.ePrefix = new System.Windows.Forms.TextBox();
            this.gb14443B = new System.Windows.Forms.GroupBox();
            this.rbIso14443BAtqB = new System.Windows.Forms.RadioButton();
            this.rbIso14443BPupi = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.gByteOrder = new System.Windows.Forms.GroupBox();
            this.rbByteOrder11 = new System.Windows.Forms.RadioButton();
            this.rbByteOrder10 = new System.Windows.Forms.RadioButton();
            this.rbByteOrder00 = new System.Windows.Forms.RadioButton();
            this.cbDecimalSize = new System.Windows.Forms.ComboBox();
            this.rbDecimal = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.cbHexadecimalSize = new System.Windows.Forms.ComboBox();
            this.rbHexadecimal = new System.Windows.Forms.RadioButton();
            this.panel1.SuspendLayout();
            this.pTitle.SuspendLayout();
            this.gbPrefixPosition.SuspendLayout();
            this.gbCardType.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.gb14443B.SuspendLayout();
            this.gByteOrder.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.pTitle);
            this.panel1.Controls.Add(this.gbPrefixPosition);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.gbCardType);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.lbPrefix);
            this.panel1.Controls.Add(this.cbOffset);
            this.panel1.Controls.Add(this.ePrefix);
            this.panel1.Controls.Add(this.gb14443B);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.gByteOrder);
            this.panel1.Controls.Add(this.cbDecimalSize);
            this.panel1.Controls.Add(this.rbDecimal);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.cbHexadecimalSize);
            this.panel1.Controls.Add(this.rbHexadecimal);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // pTitle
            // 
            this.pTitle.BackColor = System.Drawing.Color.FromArgb(174, 141, 128);
            this.pTitle.Controls.Add(this.label19);
            resources.ApplyResources(this.pTitle, "pTitle");
            this.pTitle.Name = "pTitle";
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.ForeColor = System.Drawing.Color.White;
            this.label19.Name = "label19";
            // 
            // gbPrefixPosition
            // 
            this.gbPrefixPosition.Controls.Add(this.rbCardTypeAfter);
            this.gbPrefixPosition.Controls.Add(this.rbCardTypeBetween);
            this.gbPrefixPosition.Controls.Add(this.rbCardTypeBefore);
            resources.ApplyResources(this.gbPrefixPosition, "gbPrefixPosition");
            this.gbPrefixPosition.Name = "gbPrefixPosition";
            this.gbPrefixPosition.TabStop = false;
            // 
            // rbCardTypeAfter
            // 
            resources.ApplyResources(this.rbCardTypeAfter, "rbCardTypeAfter");
            this.rbCardTypeAfter.Name = "rbCardTypeAfter";
            this.rbCardTypeAfter.TabStop = true;
            this.rbCardTypeAfter.UseVisualStyleBackColor = true;
            this.rbCardTypeAfter.CheckedChanged += new System.EventHandler(this.RbCardTypeAfterCheckedChanged);
            // 
            // rbCardTypeBetween
            // 
            resources.ApplyResources(this.rbCardTypeBetween, "rbCardTypeBetween");
            this.rbCardTypeBetween.Name = "rbCardTypeBetween";
            this.rbCardTypeBetween.TabStop = true;
            this.rbCardTypeBetween.UseVisualStyleBackColor = true;
            this.rbCardTypeBetween.CheckedChanged += new System.EventHandler(this.RbCardTypeBetweenCheckedChanged);
            // 
            // rbCardTypeBefore
            // 
            resources.ApplyResources(this.rbCardTypeBefore, "rbCardTypeBefore");
            this.rbCardTypeBefore.Name = "rbCardTypeBefore";
            this.rbCardTypeBefore.TabStop = true;
            this.rbCardTypeBefore.UseVisualStyleBackColor = true;
            this.rbCardTypeBefore.CheckedChanged += new System.EventHandler(this.RbCardTypeBeforeCheckedChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.ForeColor = System.Drawing.Color.FromArgb(216, 10, 29);
            this.label4.Name = "label4";
            // 
            // gbCardType
            // 
            this.gbCardType.Controls.Add(this.rbCardTypeText);
            this.gbCardType.Controls.Add(this.rbCardTypeNumber);
            this.gbCardType.Controls.Add(this.rbCardTypeNone);
            resources.ApplyResources(this.gbCardType, "gbCardType");
            this.gbCardType.Name = "gbCardType";
            this.gbCardType.TabStop = false;
            // 
            // rbCardTypeText
            // 
            resources.ApplyResources(this.rbCardTypeText, "rbCardTypeText");
            this.rbCardTypeText.Name = "rbCardTypeText";
            this.rbCardTypeText.TabStop = true;
            this.rbCardTypeText.UseVisualStyleBackColor = true;
            this.rbCardTypeText.CheckedChanged += new System.EventHandler(this.RbCardTypeTextCheckedChanged);
            // 
            // rbCardTypeNumber
            // 
            resources.ApplyResources(this.rbCardTypeNumber, "rbCardTypeNumber");
            this.rbCardTypeNumber.Name = "rbCardTypeNumber";
            this.rbCardTypeNumber.TabStop = true;
            this.rbCardTypeNumber.UseVisualStyleBackColor = true;
            this.rbCardTypeNumber.CheckedChanged += new System.EventHandler(this.RbCardTypeNumberCheckedChanged);
            // 
            // rbCardTypeNone
            // 
            resources.ApplyResources(this.rbCardTypeNone, "rbCardTypeNone");
            this.rbCardTypeNone.Checked = true;
            this.rbCardTypeNone.Name = "rbCardTypeNone";
            this.rbCardTypeNone.TabStop = true;
            this.rbCardTypeNone.UseVisualStyleBackColor = true;
            this.rbCardTypeNone.CheckedChanged += new System.EventHandler(this.RbCardTypeNoneCheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.ForeColor = System.Drawing.Color.FromArgb(216, 10, 29);
            this.label3.Name = "label3";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbPaddingLeft);
            this.groupBox1.Controls.Add(this.rbPaddingRight);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // rbPaddingLeft
            // 
            resources.ApplyResources(this.rbPaddingLeft, "rbPaddingLeft");
            this.rbPaddingLeft.Checked = true;
            this.rbPaddingLeft.Name = "rbPaddingLeft";
            this.rbPaddingLeft.TabStop = true;
            this.rbPaddingLeft.UseVisualStyleBackColor = true;
            this.rbPaddingLeft.CheckedChanged += new System.EventHandler(this.RbPaddingLeftCheckedChanged);
            // 
            // rbPaddingRight
            // 
            resources.ApplyResources(this.rbPaddingRight, "rbPaddingRight");
            this.rbPaddingRight.Name = "rbPaddingRight";
            this.rbPaddingRight.TabStop = true;
            this.rbPaddingRight.UseVisualStyleBackColor = true;
            this.rbPaddingRight.CheckedChanged += new System.EventHandler(this.RbPaddingRightCheckedChanged);
            // 
            // lbPrefix
            // 
            resources.ApplyResources(this.lbPrefix, "lbPrefix");
            this.lbPrefix.Name = "lbPrefix";
            // 
            // cbOffset
            // 
            this.cbOffset.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbOffset.FormattingEnabled = true;
            this.cbOffset.Items.AddRange(new object[] {
            resources.GetString("cbOffset.Items"),
            resources.GetString("cbOffset.Items1"),
            resources.GetString("cbOffset.Items2"),
            resources.GetString("cbOffset.Items3"),
            resources.GetString("cbOffset.Items4"),
            resources.GetString("cbOffset.Items5"),
            resources.GetString("cbOffset.Items6"),
            resources.GetString("cbOffset.Items7"),
            resources.GetString("cbOffset.Items8"),
            resources.GetString("cbOffset.Items9"),
            resources.GetString("cbOffset.Items10"),
            resources.GetString("cbOffset.Items11"),
            resources.GetString("cbOffset.Items12"),
            resources.GetString("cbOffset.Items13"),
            resources.GetString("cbOffset.Items14"),
            resources.GetString("cbOffset.Items15")});
            resources.ApplyResources(this.cbOffset, "cbOffset");
            this.cbOffset.Name = "cbOffset";
            this.cbOffset.SelectedIndexChanged += new System.EventHandler(this.CbOffsetSelectedIndexChanged);
            // 
            // ePrefix
            // 
            resources.ApplyResources(this.ePrefix, "ePrefix");
            this.ePrefix.Name = "ePrefix";
            this.ePrefix.KeyUp += new System.Windows.Forms.KeyEventHandler(this.EPrefixKeyUp);
            // 
            // gb14443B
            // 
            this.gb14443B.Controls.Add(this.rbIso14443BAtqB);
            this.gb14443B.Controls.Add(this.rbIso14443BPupi);
            resources.ApplyResources(this.gb14443B, "gb14443B");
            this.gb14443B.Name = "gb14443B";
            this.gb14443B.TabStop = false;
            // 
            // rbIso14443BAtqB
            // 
            resources.ApplyResources(this.rbIso14443BAtqB, "rbIso14443BAtqB");
            this.rbIso14443BAtqB.Name = "rbIso14443BAtqB";
            this.rbIso14443BAtqB.TabStop = true;
            this.rbIso14443BAtqB.UseVisualStyleBackColor = true;
            this.rbIso14443BAtqB.CheckedChanged += new System.EventHandler(this.RbIso14443BAtqBCheckedChanged);
            // 
            // rbIso14443BPupi
            // 
            resources.ApplyResources(this.rbIso14443BPupi, "rbIso14443BPupi");
            this.rbIso14443BPupi.Checked = true;
            this.rbIso14443BPupi.Name = "rbIso14443BPupi";
            this.rbIso14443BPupi.TabStop = true;
            this.rbIso14443BPupi.UseVisualStyleBackColor = true;
            this.rbIso14443BPupi.CheckedChanged += new System.EventHandler(this.RbIso14443BPupiCheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Name = "label1";
            // 
            // gByteOrder
            // 
            this.gByteOrder.Controls.Add(this.rbByteOrder11);
            this.gByteOrder.Controls.Add(this.rbByteOrder10);
            this.gByteOrder.Controls.Add(this.rbByteOrder00);
            resources.ApplyResources(this.gByteOrder, "gByteOrder");
            this.gByteOrder.Name = "gByteOrder";
            this.gByteOrder.TabStop = false;
            // 
            // rbByteOrder11
            // 
            resources.ApplyResources(this.rbByteOrder11, "rbByteOrder11");
            this.rbByteOrder11.Name = "rbByteOrder11";
            this.rbByteOrder11.UseVisualStyleBackColor = true;
            this.rbByteOrder11.CheckedChanged += new System.EventHandler(this.RbByteOrder11CheckedChanged);
            // 
            // rbByteOrder10
            // 
            resources.ApplyResources(this.rbByteOrder10, "rbByteOrder10");
            this.rbByteOrder10.Name = "rbByteOrder10";
            this.rbByteOrder10.UseVisualStyleBackColor = true;
            this.rbByteOrder10.CheckedChanged += new System.EventHandler(this.RbByteOrder10CheckedChanged);
            // 
            // rbByteOrder00
            // 
            resources.ApplyResources(this.rbByteOrder00, "rbByteOrder00");
            this.rbByteOrder00.Checked = true;
            this.rbByteOrder00.Name = "rbByteOrder00";
            this.rbByteOrder00.TabStop = true;
            this.rbByteOrder00.UseVisualStyleBackColor = true;
            this.rbByteOrder00.CheckedChanged += new System.EventHandler(this.RbByteOrder00CheckedChanged);
            // 
            // cbDecimalSize
            // 
            this.cbDecimalSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDecimalSize.FormattingEnabled = true;
            this.cbDecimalSize.Items.AddRange(new object[] {
            resources.GetString("cbDecimalSize.Items"),
            resources.GetString("cbDecimalSize.Items1"),
            resources.GetString("cbDecimalSize.Items2"),
            resources.GetString("cbDecimalSize.Items3")});
            resources.ApplyResources(this.cbDecimalSize, "cbDecimalSize");
            this.cbDecimalSize.Name = "cbDecimalSize";
            this.cbDecimalSize.SelectedIndexChanged += new System.EventHandler(this.CbDecimalSizeSelectedIndexChanged);
            // 
            // rbDecimal
            // 
            resources.ApplyResources(this.rbDecimal, "rbDecimal");
            this.rbDecimal.Name = "rbDecimal";
            this.rbDecimal.UseVisualStyleBackColor = true;
            this.rbDecimal.CheckedChanged += new System.EventHandler(this.RbDecimalCheckedChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.ForeColor = System.Drawing.Color.FromArgb(216, 10, 29);
            this.label2.Name = "label2";
            // 
            // cbHexadecimalSize
            // 
            this.cbHexadecimalSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbHexadecimalSize.FormattingEnabled = true;
            this.cbHexadecimalSize.Items.AddRange(new object[] {
            resources.GetString("cbHexadecimalSize.Items"),
            resources.GetString("cbHexadecimalSize.Items1"),
            resources.GetString("cbHexadecimalSize.Items2"),
            resources.GetString("cbHexadecimalSize.Items3"),
            resources.GetString("cbHexadecimalSize.Items4"),
            resources.GetString("cbHexadecimalSize.Items5"),
            resources.GetString("cbHexadecimalSize.Items6"),
            resources.GetString("cbHexadecimalSize.Items7"),
            resources.GetString("cbHexadecimalSize.Items8"),
            resources.GetString("cbHexadecimalSize.Items9"),
            resources.GetString("cbHexadecimalSize.Items10")});
            resources.ApplyResources(this.cbHexadecimalSize, "cbHexadecimalSize");
            this.cbHexadecimalSize.Name = "cbHexadecimalSize";
            this.cbHexadecimalSize.SelectedValueChanged += new System.EventHandler(this.CbHexadecimalSizeSelectedValueChanged);
            // 
            // rbHexadecimal
            // 
            resources.ApplyResources(this.rbHexadecimal, "rbHexadecimal");
            this.rbHexadecimal.Checked = true;
            this.rbHexadecimal.Name = "rbHexadecimal";
            this.rbHexadecimal.TabStop = true;
            this.rbHexadecimal.UseVisualStyleBackColor = true;
            this.rbHexadecimal.CheckedChanged += new System.EventHandler(this.rbHexadecimal_CheckedChanged);
            // 
            // Iwm2ControlTemplateIDOnly
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "Iwm2ControlTemplateIDOnly";
            this.Validating += new System.ComponentModel.CancelEventHandler(this.Iwm2ControlTemplateIDOnlyValidating);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.pTitle.ResumeLayout(false);
            this.pTitle.PerformLayout();
            this.gbPrefixPosition.ResumeLayout(false);
            this.gbPrefixPosition.PerformLayout();
            this.gbCardType.ResumeLayout(false);
            this.gbCardType.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.gb14443B.ResumeLayout(false);
            this.gb14443B.PerformLayout();
            this.gByteOrder.ResumeLayout(false);
            this.gByteOrder.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Panel pTitle;
        /// <summary>
        /// Its four entries map to codes 0x0E, 0x00, 0x0C and 0x0D in list order.
        /// </summary>
        private System.Windows.Forms.ComboBox cbDecimalSize;
        private System.Windows.Forms.RadioButton rbDecimal;
        /// <summary>
        /// Its eleven entries cover every hexadecimal code except 0x07.
        /// </summary>
        private System.Windows.Forms.ComboBox cbHexadecimalSize;
        private System.Windows.Forms.RadioButton rbHexadecimal;
        /// <summary>
        /// Its sixteen entries set the valid range of parameter 3, 0 to 15.
        /// </summary>
        private System.Windows.Forms.ComboBox cbOffset;
        /// <summary>
        /// Its enabled state follows the marker choice in manageFields.
        /// </summary>
        private System.Windows.Forms.GroupBox gbPrefixPosition;
        private System.Windows.Forms.RadioButton rbCardTypeAfter;
        private System.Windows.Forms.RadioButton rbCardTypeBetween;
        private System.Windows.Forms.RadioButton rbCardTypeBefore;
        private System.Windows.Forms.GroupBox gbCardType;
        private System.Windows.Forms.RadioButton rbCardTypeText;
        private System.Windows.Forms.RadioButton rbCardTypeNumber;
        /// <summary>
        /// Checked by the designer, so a new panel encodes parameter 4 as 0x00 until a marker is
        /// chosen.
        /// </summary>
        private System.Windows.Forms.RadioButton rbCardTypeNone;
        private System.Windows.Forms.Label lbPrefix;
        /// <summary>
        /// Holds parameter 2 as base 16 text. Whether it is empty decides the default position in
        /// manageFields.
        /// </summary>
        private System.Windows.Forms.TextBox ePrefix;
        private System.Windows.Forms.GroupBox gb14443B;
        private System.Windows.Forms.RadioButton rbIso14443BAtqB;
        private System.Windows.Forms.RadioButton rbIso14443BPupi;
        private System.Windows.Forms.RadioButton rbPaddingRight;
        private System.Windows.Forms.RadioButton rbPaddingLeft;
        private System.Windows.Forms.GroupBox gByteOrder;
        private System.Windows.Forms.RadioButton rbByteOrder11;
        private System.Windows.Forms.RadioButton rbByteOrder10;
        private System.Windows.Forms.RadioButton rbByteOrder00;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
    }
}
