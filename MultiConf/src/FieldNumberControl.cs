using System;
using System.Windows.Forms;

using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;
using MultiConf.Classes;

namespace MultiConf
{
    public partial class FieldNumberControl : FieldBaseControl
    {
        // Which display bases the user may choose
        private bool allowHexadecimal;
        private bool allowDecimal;

        // Minimum value allowed
        private uint MinValue;
        // Maximum value allowed
        private uint MaxValue = 0xFFFFFFFF;

        // Number of bits used by the value
        private int lengthBits;
        // Number of bytes on which the value is serialized
        private int lengthBytes;

        /// <summary>
        /// Default constructor (for design-time)
        /// </summary>
        public FieldNumberControl()
            : base()
        {
            InitializeComponent();

            rbHexaDecimal.Checked = true;
        }

        /// <summary>
        /// Constructor restricting the display bases the user may choose
        /// </summary>
        public FieldNumberControl(bool allowHexadecimal, bool allowDecimal)
            : base()
        {
            InitializeComponent();
            
            this.allowHexadecimal = allowHexadecimal;
            this.allowDecimal = allowDecimal;

            if (!this.allowHexadecimal)
            {
                rbHexaDecimal.Enabled = false;
                rbDecimal.Checked = true;
            }

            if (!this.allowDecimal)
            {
                rbDecimal.Enabled = false;
                rbHexaDecimal.Checked = true;
            }

            // Selecting all on focus lets a typed value replace the whole text.
            eValue.GotFocus += (object sender, EventArgs e) =>
            {
                eValue.SelectAll();
            };
        }

        protected override void Prepare()
		{
            // Parse "min" value from XML, if any
            try
            {
                MinValue = BinConvert.ParseDW(xmlNodeField.Attributes["min"].Value);
            }
            catch (Exception) { MinValue = 0; }

            // Parse "max" value from XML, if any
            try
            {
                MaxValue = BinConvert.ParseDW(xmlNodeField.Attributes["max"].Value);
            }
            catch (Exception) { MaxValue = 0xFFFFFFFF; }

            // Parse "length" from XML, if any - this is the number of bits used in the serialized value
            try
            {
                lengthBits = BinConvert.ParseInt(xmlNodeField.Attributes["length"].Value);
            }
            catch (Exception) { lengthBits = 0; }

            // If no "length" field: try to guess the length from the "register" field value
            if (lengthBits == 0)
            {
                // Length is taken in order from the "length" attribute, the run of set bits in
                // bitmap, the register "size", then bits set in max, else 1.
                lengthBits = BinUtils.CountConsecutiveOnes(bitmap);
            }

            // Else, try to guess from the XML config (old-style)
            if (lengthBits == 0)
            {
                try
                {
                    lengthBits = BinConvert.ParseInt(xmlNodeRegister.Attributes["size"].Value);
                }
                catch (Exception) { lengthBits = 0; }
            }

            // Else, try to guess from the XML config - "max" attribute
            if (lengthBits == 0)
            {
                try
                {
                    lengthBits = BinConvert.SparseBitcount((int)MaxValue);
                }
                catch (Exception) { lengthBits = 0; }
            }

            // Else, let's trust the programmer for once
            if (lengthBits == 0)
                lengthBits = 1;

            // Rounds bits up to whole bytes: 12 bits give (12 + 7) / 8 = 2 bytes.
            lengthBytes = (lengthBits + 7) / 8;

            // Labels
            rbHexaDecimal.Text = Translations.Hexadecimal;
            rbDecimal.Text = Translations.Decimal;

            if (lengthBits == 0)
                lbLength.Text = "";
            else
                lbLength.Text = string.Format(Translations.ValueOnXBits, lengthBits);
		}

        protected override void RenderValue()
		{
            uint value = register.GetUInt32(bitmap);

            if (rbDecimal.Checked)
            {
                eValue.MaxLength = 12;
                eValue.Text = string.Format("{0}", value);
            }
            else
            {
                // Hex text is limited to two digits per byte, and to the eight digits of a uint.
                eValue.MaxLength = 2 * Math.Min(lengthBytes, 4);

                string txt = BinConvert.ToHex(value);
                // ToHex of a uint is assumed here to give 8 digits; keeping the last 2 *
                // lengthBytes shows 0x0000012C on 2 bytes as "012C".
                txt = txt.Substring(8 - eValue.MaxLength);

                eValue.Text = txt;
            }
		}

        private void backupRegisterValue(bool whileKeyUp = true)
        {
            Logger.Trace("Leaving FieldNumberControl");

            uint value = register.GetUInt32(bitmap);
            uint newValue = 0;

            // Transform the content of the EditBox to a value
            try
            {
                if (rbDecimal.Checked)
                    newValue = UInt32.Parse(eValue.Text);
                else
                    newValue = BinConvert.ParseHexUInt32(eValue.Text);
            }
            catch (Exception Ex)
            {
                // While typing, a bad or empty text is not saved; only on Leave is the error
                // shown and focus returned.
                if (!whileKeyUp)
                {
                    System.Windows.Forms.MessageBox.Show(this, string.Format(Translations.ProblemWhileValidatingContent, Ex.Message));

                    eValue.Focus();
                }
                return;
            }

            // Clamping to [MinValue, MaxValue] happens before comparing, so out-of-range input is
            // written as the nearest limit.
            if (newValue < MinValue)
                newValue = MinValue;

            if (newValue > MaxValue)
                newValue = MaxValue;

            if (newValue != value)
            {
                // Write the new value in the class mother
                if (Writable)
                {
                    register.DoWriteValueMask(bitmap, newValue);
                }

                // Rewrite instead of using the new UInt32 as reference because the register could have refuse its input
                if (!whileKeyUp)
                {
                    RenderValue();
                }
            }
        }

        private void eValue_KeyPress(object sender, KeyEventArgs e)
        {
            // Every key release writes the value at once, without re-rendering, so the text being
            // typed is not overwritten.
            backupRegisterValue();
        }

        private void EValueLeave(object sender, EventArgs e)
        {
            backupRegisterValue(false);
        }
    }
}
