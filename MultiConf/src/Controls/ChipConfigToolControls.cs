/*
 * Supplies the option lists behind the output-format combo boxes and a template editor page.
 * OutputAsciiFormat and OutputRawFormat each build a list of OutputFormat entries and fill combo
 * boxes from it. They then translate in both directions between a combo index and a mask byte, so
 * InitValues has to run before any lookup. Iwm2ControlTemplateTcl reads template items 3, 5, 6 and
 * 7 into offset and APDU fields and hands the rest to an embedded output-format control. It writes
 * everything back through SaveValue whenever a field changes or the control validates.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using VeldaNix.LibCs;

namespace MultiConf.Controls
{
    /// <summary>
    /// One selectable format. mask is the byte that stands for it, label is the combo text and
    /// index is its position in its own combo box. type is set only by OutputRawFormat and tells
    /// which of its two combos the entry belongs to ("hexa" or "dec").
    /// </summary>
    public class OutputFormat
    {
        public byte mask { get; set; }
        public string type { get; set; }
        public string label { get; set; }
        public int index { get; set; }
    }

    /// <summary>
    ///   Aggregates the ComboBox components that permit to choose the length and presentation format of an ASCII
    ///   output in the Smart Card Reader.
    /// </summary>
    public class OutputAsciiFormat
    {
        /// <summary>
        /// Built by InitValues and null until then, so FillComboBox and GetMaskFromIndex need
        /// InitValues to have run first.
        /// </summary>
        private List<OutputFormat> ContentList;
        private ComboBox AsciiOuputLength;
        /// <summary>
        /// Picks the option list in LoadValues; only "iso_15693", compared after trimming and
        /// lower-casing, selects the decimal list.
        /// </summary>
        private string Type = "";

        public OutputAsciiFormat(ComboBox LengthAscii, string type)
        {
            this.Type = type;
            this.AsciiOuputLength = LengthAscii;
        }

        /// <summary>
        ///   Initialize values for output format length.
        /// </summary>
        public void InitValues()
        {
            // A new list is made on each call, so calling InitValues again rebuilds the entries
            // instead of appending duplicates; FillComboBox likewise clears the combo first.
            ContentList = new List<OutputFormat>();
            LoadValues();
            FillComboBox();
        }

        private void LoadValues()
        {
            int c = 0;
            // Null, empty or any type other than iso_15693 gets 17 string-length entries with
            // indices 0 to 16, all with mask 0. Any iso_15693 spelling, such as " ISO_15693 ",
            // gets four decimal entries with indices 0 to 3.
            if (string.IsNullOrEmpty(Type) || Type.Trim().ToLower() != "iso_15693")
            {
                ContentList.Add(new OutputFormat()
                {
                    mask = 0,
                    label = string.Format(T._("String, {0} character"), 1),
                    index = c++
                });
                ContentList.Add(new OutputFormat()
                {
                    mask = 0,
                    label = string.Format(T._("String, {0} characters"), 2),
                    index = c++
                });
                ContentList.Add(new OutputFormat()
                {
                    mask = 0,
                    label = string.Format(T._("String, {0} characters"), 3),
                    index = c++
                });
                ContentList.Add(new OutputFormat()
                {
                    mask = 0,
                    label = string.Format(T._("String, {0} characters"), 4),
                    index = c++
                });
                ContentList.Add(new OutputFormat()
                {
                    mask = 0,
                    label = string.Format(T._("String, {0} characters"), 5),
                    index = c++
                });
                ContentList.Add(new OutputFormat()
                {
                    mask = 0,
                    label = string.Format(T._("String, {0} characters"), 6),
                    index = c++
                });
                ContentList.Add(new OutputFormat()
                {
                    mask = 0,
                    label = string.Format(T._("String, {0} characters"), 7),
                    index = c++
                });
                ContentList.Add(new OutputFormat()
                {
                    mask = 0,
                    label = string.Format(T._("String, {0} characters"), 8),
                    index = c++
                });
                ContentList.Add(new OutputFormat()
                {
                    mask = 0,
                    label = string.Format(T._("String, {0} characters"), 9),
                    index = c++
                });
                ContentList.Add(new OutputFormat()
                {
                    mask = 0,
                    label = string.Format(T._("String, {0} characters"), 10),
                    index = c++
                });
                ContentList.Add(new OutputFormat()
                {
                    mask = 0,
                    label = string.Format(T._("String, {0} characters"), 11),
                    index = c++
                });
                ContentList.Add(new OutputFormat()
                {
                    mask = 0,
                    label = string.Format(T._("String, {0} characters"), 12),
                    index = c++
                });
                ContentList.Add(new OutputFormat()
                {
                    mask = 0,
                    label = string.Format(T._("String, {0} characters"), 13),
                    index = c++
                });
                ContentList.Add(new OutputFormat()
                {
                    mask = 0,
                    label = string.Format(T._("String, {0} characters"), 14),
                    index = c++
                });
                ContentList.Add(new OutputFormat()
                {
                    mask = 0,
                    label = string.Format(T._("String, {0} characters"), 15),
                    index = c++
                });
                ContentList.Add(new OutputFormat()
                {
                    mask = 0,
                    label = string.Format(T._("String, {0} characters"), 16),
                    index = c++
                });
                // Index 16; SetIndexFromValue selects this entry when bit 0x10 of the format byte
                // is set.
                ContentList.Add(new OutputFormat()
                {
                    mask = 0,
                    label = T._("String longer than 16 characters"),
                    index = c++
                });
            }
            else
            {
                // Uses the same masks as the decimal entries of OutputRawFormat, and the labels
                // differ only on the last entry; mask 0 here means the 10-digit, 4-byte form.
                ContentList.Add(new OutputFormat()
                {
                    mask = 0,
                    label = string.Format(T._("Decimal, {0} digits from {1} bytes"), 10, 4),
                    index = c++
                });
                ContentList.Add(new OutputFormat()
                {
                    mask = 0x0C,
                    label = string.Format(T._("Decimal, {0} digits from {1} bytes"), 12, 5),
                    index = c++
                });
                ContentList.Add(new OutputFormat()
                {
                    mask = 0x0D,
                    label = string.Format(T._("Decimal, {0} digits from {1} bytes"), 13, 5),
                    index = c++
                });
                ContentList.Add(new OutputFormat()
                {
                    mask = 0x0E,
                    label = T._("Decimal, use actual data length"),
                    index = c++
                });


            }
        }

        private void FillComboBox()
        {
            AsciiOuputLength.Items.Clear();
            foreach (OutputFormat f in ContentList)
            {
                // Insert at f.index works because entries were added in ascending index order, so
                // each insert lands at the end. An index beyond the current item count would throw
                // ArgumentOutOfRangeException.
                AsciiOuputLength.Items.Insert(f.index, f.label);
            }
        }

        /// <summary>
        /// Maps a stored format byte back to a combo selection in the 17-entry string list; TOF
        /// needs at least one byte.
        /// </summary>
        public void SetIndexFromValue(byte[] TOF, NumericUpDown eMaxOutputLen)
        {
            switch (TOF[0] & 0x10)
            {
                // When bit 0x10 is clear, the low nibble is the character count, with 0 standing
                // for 16. For example, 0x05 selects index 4 ("5 characters") and 0x00 selects
                // index 15 ("16 characters").
                case 0x00:
                    if ((TOF[0] & 0x0F) == 0)
                        AsciiOuputLength.SelectedIndex = 15;
                    else
                        AsciiOuputLength.SelectedIndex = (TOF[0] & 0x0F) - 1;
                    break;
                // When bit 0x10 is set, the "longer than 16" entry is selected. A second byte,
                // when present, loads the maximum length field, so {0x10, 40} gives 40. The low
                // nibble of TOF[0] is not read on this path.
                case 0x10:
                    AsciiOuputLength.SelectedIndex = 16;
                    if (TOF.Length > 1)
                    {
                        eMaxOutputLen.Value = TOF[1];
                    }
                    break;
            }
        }

        /// <summary>
        ///   Get the value of the mask from the selected index in the combobox.
        ///   masks need to be sorted in the order of the combobox
        /// </summary>
        ///
        /// <param name="index">
        ///   The value of the selected index of the combobox.
        /// </param>
        ///
        /// <returns name="mask">
        ///   The value of the mask.
        /// </returns>
        public byte GetMaskFromIndex(int index)
        {
            // -1 is the ComboBox value for no selection. It and any index without an entry both
            // yield 0. Every mask in the string list is 0, while in the iso_15693 list index 2
            // gives 0x0D.
            if (index == -1)
                return 0;
            foreach (OutputFormat f in ContentList)
            {
                if (f.index == index)
                {
                    return f.mask;
                }
            }
            return 0;
        }
    }

    /// <summary>
    ///   Aggregates the ComboBox components that permit to choose the ASCII and DEC/HEX formats of an output or a
    ///   template in the Smart Card Reader.
    /// </summary>
    public class OutputRawFormat
    {
        private ComboBox HexaOutput;
        private ComboBox DecimalOutput;
        private string Type = "";
        /// <summary>
        /// Holds hex and decimal entries together. Each kind has its own index sequence starting at
        /// 0, so an entry is identified by type and index together.
        /// </summary>
        private List<OutputFormat> DecHexFormFormats;
        public OutputRawFormat(ComboBox hexOutpout, ComboBox decimalOuput, string type)
        {
            HexaOutput = hexOutpout;
            DecimalOutput = decimalOuput;
            this.Type = type;
        }

        /// <summary>
        ///   Initialize values for decimal and hexadecimal format, sort and insert them in the comboboxes.
        /// </summary>
        public void InitValues()
        {
            // Hex entries are added before decimal ones, which sets the order in which
            // SetIndexFromValue tests them.
            DecHexFormFormats = new List<OutputFormat>();
            LoadHexValues();
            LoadDecValues();
            FillComboBoxes();
        }

        /// <summary>
        /// The decimal masks 0x00, 0x0C, 0x0D and 0x0E do not overlap the hex masks, so a masked
        /// format value matches at most one entry.
        /// </summary>
        private void LoadDecValues()
        {
            int c = 0;
            DecHexFormFormats.Add(new OutputFormat()
            {
                mask = 0x00,
                type = "dec",
                label = string.Format(T._("Decimal, {0} digits from {1} bytes"), 10, 4),
                index = c++
            });
            DecHexFormFormats.Add(new OutputFormat()
            {
                mask = 0x0C,
                type = "dec",
                label = string.Format(T._("Decimal, {0} digits from {1} bytes"), 12, 5),
                index = c++
            });
            DecHexFormFormats.Add(new OutputFormat()
            {
                mask = 0x0D,
                type = "dec",
                label = string.Format(T._("Decimal, {0} digits from {1} bytes"), 13, 5),
                index = c++
            });
            DecHexFormFormats.Add(new OutputFormat()
            {
                mask = 0x0E,
                type = "dec",
                label = T._("Decimal, use actual length of ID"),
                index = c++
            });
        }

        /// <summary>
        /// Masks follow byte length rather than numeric order: 4 bytes is 0x01, 5 bytes is 0x03 and
        /// 8 bytes is 0x02, so this table, not arithmetic, is the mapping. No entry uses 0x07.
        /// </summary>
        private void LoadHexValues()
        {
            int c = 0;
            DecHexFormFormats.Add(new OutputFormat()
            {
                mask = 0x01,
                type = "hexa",
                label = string.Format(T._("Hexadecimal, {0} bytes"), 4),
                index = c++
            });
            DecHexFormFormats.Add(new OutputFormat()
            {
                mask = 0x03,
                type = "hexa",
                label = string.Format(T._("Hexadecimal, {0} bytes"), 5),
                index = c++
            });
            DecHexFormFormats.Add(new OutputFormat()
            {
                mask = 0x05,
                type = "hexa",
                label = string.Format(T._("Hexadecimal, {0} bytes"), 7),
                index = c++
            });
            DecHexFormFormats.Add(new OutputFormat()
            {
                mask = 0x02,
                type = "hexa",
                label = string.Format(T._("Hexadecimal, {0} bytes"), 8),
                index = c++
            });
            DecHexFormFormats.Add(new OutputFormat()
            {
                mask = 0x04,
                type = "hexa",
                label = string.Format(T._("Hexadecimal, {0} bytes"), 10),
                index = c++
            });
            DecHexFormFormats.Add(new OutputFormat()
            {
                mask = 0x06,
                type = "hexa",
                label = string.Format(T._("Hexadecimal, {0} bytes"), 11),
                index = c++
            });
            DecHexFormFormats.Add(new OutputFormat()
            {
                mask = 0x08,
                type = "hexa",
                label = string.Format(T._("Hexadecimal, {0} bytes"), 16),
                index = c++
            });
            DecHexFormFormats.Add(new OutputFormat()
            {
                mask = 0x09,
                type = "hexa",
                label = string.Format(T._("Hexadecimal, {0} bytes"), 20),
                index = c++
            });
            DecHexFormFormats.Add(new OutputFormat()
            {
                mask = 0x0A,
                type = "hexa",
                label = string.Format(T._("Hexadecimal, {0} bytes"), 24),
                index = c++
            });
            DecHexFormFormats.Add(new OutputFormat()
            {
                mask = 0x0B,
                type = "hexa",
                label = string.Format(T._("Hexadecimal, {0} bytes"), 32),
                index = c++
            });
        }

        /// <summary>
        ///   Get the value of the mask from the selected index in the combobox.
        /// </summary>
        ///
        /// <param name="index">
        ///   The value of the selected index of the combobox.
        /// </param>
        /// <param name="type">
        ///   The type of format (decimal or hexadecimal).
        /// </param>
        ///
        /// <returns name="mask">
        ///   The value of the mask.
        /// </returns>
        public byte GetMaskFromIndex(int index, string type)
        {
            // Linear search on both type and index. An unknown pair returns 0, which is also the
            // mask of the decimal 10-digit entry. For example, (3, "hexa") returns 0x02, the
            // 8-byte option.
            foreach (OutputFormat f in DecHexFormFormats)
            {
                if (f.type == type && f.index == index)
                {
                    return f.mask;
                }
            }
            return 0;
        }

        private void FillComboBoxes()
        {
            HexaOutput.Items.Clear();
            DecimalOutput.Items.Clear();
            foreach (OutputFormat f in DecHexFormFormats)
            {
                // Anything not typed "hexa" goes to the decimal combo; each type's indices ascend,
                // so every Insert appends.
                if (f.type == "hexa")
                {
                    HexaOutput.Items.Insert(f.index, f.label);
                }
                else
                {
                    DecimalOutput.Items.Insert(f.index, f.label);
                }
            }
        }

        /// <summary>
        /// Only the bits set in mask are compared, and the first match in list order wins. For
        /// example, tof 0x25 with mask 0x0F gives 0x05, which selects hex index 2 (7 bytes). When
        /// nothing matches, as with 0x07, neither combo changes, and a match never clears the combo
        /// of the other type.
        /// </summary>
        public void SetIndexFromValue(byte tof, byte mask, RadioButton rbDecimal, RadioButton rbHexa)
        {
            foreach (OutputFormat f in DecHexFormFormats)
            {
                if ((tof & mask) == f.mask)
                {
                    if (f.type == "hexa")
                    {
                        HexaOutput.SelectedIndex = f.index;
                    }
                    else
                    {
                        DecimalOutput.SelectedIndex = f.index;
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Template editor with a byte offset, a bit offset, three APDU hex fields and an embedded
    /// output-format control, all read from and written to items of the current template.
    /// </summary>
    public class Iwm2ControlTemplateTcl : Iwm2ControlTemplateAbstract
    {
        /// <summary>
        /// Designer container; it stays null unless the designer adds components, and Dispose
        /// releases it only when set.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label label5;
        private Label label4;
        private Label label10;
        private Label label9;
        private Label label6;
        private Label label7;
        private Label label8;
        private TextBox eApdu3;
        private Label label3;
        private TextBox eApdu2;
        private Label label2;
        private TextBox eApdu1;
        private Label label1;
        private Iwm2ControlTemplatesOutputFormat outputFormatCommonControl1;
        private NumericUpDown eBitOffset;
        private NumericUpDown eByteOffset;
        private Panel pTitle;
        private Label label11;
        private Panel pApdus;
        private Label label13;
        private Label label12;

        public Iwm2ControlTemplateTcl()
        {
            InitializeComponent();
        }

        protected override void ControlRenderValue()
        {
            byte[] value;

            // Item 3 holds the offsets: byte 0 is the byte offset and byte 1, when present, is the
            // bit offset.
            value = this.defines.TemplateGet(this.registers, this.template, 3, this.type);

            // Both fields are reset to 0 first, so a missing, short or out-of-range item 3 shows 0
            // rather than a previous template's value. Assigning Value raises ValueChanged when
            // the value differs, which reaches SaveValue through the handlers below.
            eByteOffset.Value = 0;
            eBitOffset.Value = 0;
            if (value != null)
            {
                // The ranges come from the designer: byte offset 0 to 63 and bit offset 0 to 7. A
                // stored byte offset of 70 would leave the field at 0.
                if (value.Length >= 1)
                    if (value[0] >= eByteOffset.Minimum && value[0] <= eByteOffset.Maximum)
                        eByteOffset.Value = value[0];
                if (value.Length >= 2)
                    if (value[1] >= eBitOffset.Minimum && value[1] <= eBitOffset.Maximum)
                        eBitOffset.Value = value[1];
            }


            // Items 5, 6 and 7 are shown as hex text, one per APDU field.
            value = this.defines.TemplateGet(this.registers, this.template, 5, this.type);
            eApdu1.Text = BinConvert.ToHex(value);

            value = this.defines.TemplateGet(this.registers, this.template, 6, this.type);
            eApdu2.Text = BinConvert.ToHex(value);

            value = this.defines.TemplateGet(this.registers, this.template, 7, this.type);
            eApdu3.Text = BinConvert.ToHex(value);

            // The child control gets the same defines, type, template, registers and options, then
            // renders its own part.
            outputFormatCommonControl1.Prepare(this.defines, this.type, this.template, this.registers, this.options);
            outputFormatCommonControl1.RenderValue();
        }

        protected override void ControlSaveValue()
        {
            byte[] value;

            // The bit offset is stored only when it is non-zero. Byte 5 with bit 3 gives {5, 3},
            // and byte 5 with bit 0 gives {5}, matching the optional second byte read in
            // ControlRenderValue.
            if (eBitOffset.Value != 0)
            {
                value = new byte[2];
                value[0] = (byte)eByteOffset.Value;
                value[1] = (byte)eBitOffset.Value;
            }
            else
            {
                value = new byte[1];
                value[0] = (byte)eByteOffset.Value;
            }
            // Written before the APDU check, so the offsets are stored even while an APDU field is
            // incomplete.
            this.defines.TemplateSet(this.registers, this.template, 3, value);

            // KeyUp saves on every keystroke, so odd-length hex such as "9A0" is a half-typed
            // byte. The method returns here without writing any APDU and without saving the
            // output-format control.
            if (eApdu1.Text.Length % 2 != 0 || eApdu2.Text.Length % 2 != 0 || eApdu3.Text.Length % 2 != 0)
                return;

            // The three writes run in order. If the second field fails to convert, for example
            // because it holds "ZZ", item 5 is already written while items 6 and 7 keep their
            // earlier values.
            try
            {
                this.defines.TemplateSet(this.registers, this.template, 5, BinConvert.HexToBytes(eApdu1.Text));
                this.defines.TemplateSet(this.registers, this.template, 6, BinConvert.HexToBytes(eApdu2.Text));
                this.defines.TemplateSet(this.registers, this.template, 7, BinConvert.HexToBytes(eApdu3.Text));
            }
            catch
            {
                // After the message the method carries on, so the output-format control is still
                // saved.
                MessageBox.Show(this, T._("Invalid APDU"), T._("Please correct your inputs"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            outputFormatCommonControl1.SaveValue();
        }

        /// <summary>
        /// Validating, each APDU key release and each offset change all call SaveValue, which keeps
        /// the template in step with the fields.
        /// </summary>
        void Iwm2ControlTemplateTclValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.SaveValue();
        }

        void EApdu1KeyUp(object sender, KeyEventArgs e)
        {
            this.SaveValue();
        }

        void EApdu2KeyUp(object sender, KeyEventArgs e)
        {
            this.SaveValue();
        }

        void EApdu3KeyUp(object sender, KeyEventArgs e)
        {
            this.SaveValue();
        }

        void EByteOffsetValueChanged(object sender, System.EventArgs e)
        {
            this.SaveValue();
        }

        void EBitOffsetValueChanged(object sender, System.EventArgs e)
        {
            this.SaveValue();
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
        /// Designer layout. It applies resources, caps the bit offset at 7 and the byte offset at
        /// 63, and groups the offset and APDU fields in pApdus. It also wires the KeyUp,
        /// ValueChanged and Validating handlers that drive SaveValue.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Iwm2ControlTemplateTcl));
            this.eBitOffset = new NumericUpDown();
            this.eByteOffset = new NumericUpDown();
            this.label5 = new Label();
            this.label4 = new Label();
            this.label10 = new Label();
            this.label9 = new Label();
            this.label6 = new Label();
            this.label7 = new Label();
            this.label8 = new Label();
            this.eApdu3 = new TextBox();
            this.label3 = new Label();
            this.eApdu2 = new TextBox();
            this.label2 = new Label();
            this.eApdu1 = new TextBox();
            this.label1 = new Label();
            this.outputFormatCommonControl1 = new Iwm2ControlTemplatesOutputFormat();
            this.pTitle = new Panel();
            this.label11 = new Label();
            this.pApdus = new Panel();
            this.label13 = new Label();
            this.label12 = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.eBitOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.eByteOffset)).BeginInit();
            this.pTitle.SuspendLayout();
            this.pApdus.SuspendLayout();
            this.SuspendLayout();
            // 
            // eBitOffset
            // 
            resources.ApplyResources(this.eBitOffset, "eBitOffset");
            this.eBitOffset.Maximum = new decimal(new int[] { 7, 0, 0, 0 });
            this.eBitOffset.Name = "eBitOffset";
            this.eBitOffset.ValueChanged += new System.EventHandler(this.EBitOffsetValueChanged);
            // 
            // eByteOffset
            // 
            resources.ApplyResources(this.eByteOffset, "eByteOffset");
            this.eByteOffset.Maximum = new decimal(new int[] { 63, 0, 0, 0 });
            this.eByteOffset.Name = "eByteOffset";
            this.eByteOffset.ValueChanged += new System.EventHandler(this.EByteOffsetValueChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // eApdu3
            // 
            resources.ApplyResources(this.eApdu3, "eApdu3");
            this.eApdu3.Name = "eApdu3";
            this.eApdu3.KeyUp += new KeyEventHandler(this.EApdu3KeyUp);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // eApdu2
            // 
            resources.ApplyResources(this.eApdu2, "eApdu2");
            this.eApdu2.Name = "eApdu2";
            this.eApdu2.KeyUp += new KeyEventHandler(this.EApdu2KeyUp);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // eApdu1
            // 
            resources.ApplyResources(this.eApdu1, "eApdu1");
            this.eApdu1.Name = "eApdu1";
            this.eApdu1.KeyUp += new KeyEventHandler(this.EApdu1KeyUp);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // outputFormatCommonControl1
            // 
            this.outputFormatCommonControl1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.outputFormatCommonControl1, "outputFormatCommonControl1");
            this.outputFormatCommonControl1.Name = "outputFormatCommonControl1";
            // 
            // pTitle
            // 
            this.pTitle.BackColor = System.Drawing.Color.FromArgb(174, 141, 128);
            this.pTitle.Controls.Add(this.label11);
            resources.ApplyResources(this.pTitle, "pTitle");
            this.pTitle.Name = "pTitle";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.ForeColor = System.Drawing.Color.White;
            this.label11.Name = "label11";
            // 
            // pApdus
            // 
            this.pApdus.Controls.Add(this.eBitOffset);
            this.pApdus.Controls.Add(this.label5);
            this.pApdus.Controls.Add(this.label13);
            this.pApdus.Controls.Add(this.eByteOffset);
            this.pApdus.Controls.Add(this.label10);
            this.pApdus.Controls.Add(this.label4);
            this.pApdus.Controls.Add(this.label12);
            this.pApdus.Controls.Add(this.label9);
            this.pApdus.Controls.Add(this.label6);
            this.pApdus.Controls.Add(this.eApdu1);
            this.pApdus.Controls.Add(this.label7);
            this.pApdus.Controls.Add(this.label8);
            this.pApdus.Controls.Add(this.eApdu2);
            this.pApdus.Controls.Add(this.eApdu3);
            this.pApdus.Controls.Add(this.label1);
            this.pApdus.Controls.Add(this.label2);
            this.pApdus.Controls.Add(this.label3);
            resources.ApplyResources(this.pApdus, "pApdus");
            this.pApdus.Name = "pApdus";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.ForeColor = System.Drawing.Color.FromArgb(216, 10, 29);
            this.label13.Name = "label13";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.ForeColor = System.Drawing.Color.FromArgb(216, 10, 29);
            this.label12.Name = "label12";
            // 
            // Iwm2ControlTemplateTcl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.outputFormatCommonControl1);
            this.Controls.Add(this.pApdus);
            this.Controls.Add(this.pTitle);
            this.Name = "Iwm2ControlTemplateTcl";
            this.Validating += new System.ComponentModel.CancelEventHandler(this.Iwm2ControlTemplateTclValidating);
            ((System.ComponentModel.ISupportInitialize)(this.eBitOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.eByteOffset)).EndInit();
            this.pTitle.ResumeLayout(false);
            this.pTitle.PerformLayout();
            this.pApdus.ResumeLayout(false);
            this.pApdus.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
