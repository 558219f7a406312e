/*
 * Edits a register field as an unsigned number in hexadecimal or decimal, clamped to limits read
 * from the field's XML. Prepare sets up the radio buttons, reads min and max, and works out the
 * field width in bits and bytes. RenderValue reads the masked register value into the text box in
 * the chosen base. Every text change is parsed, clamped and written straight back by SaveValue,
 * and the Preparing flag keeps the control changes made by Prepare and RenderValue from being
 * written back. Leaving the box checks the text and re-renders it.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

using VeldaNix.LibCs;
using MultiConf.Classes;
using System.ComponentModel;

namespace MultiConf.Controls
{
    public partial class FieldNumberControl : FieldBaseControl
    {
        /// <summary>
        /// Fixed at construction; the parameterless constructor keeps both bases available.
        /// </summary>
        readonly private bool allowHexadecimal = true;
        readonly private bool allowDecimal = true;
        /// <summary>
        /// Inclusive limits applied to every saved value, reset on each Prepare from the "min" and
        /// "max" attributes.
        /// </summary>
        private uint MinValue = 0;
        private uint MaxValue = UInt32.MaxValue;

        /// <summary>
        /// Kept across later calls to Prepare once non-zero; lengthBytes sets the hexadecimal box
        /// length.
        /// </summary>
        private int lengthBits = 0;
        private int lengthBytes = 0;

        /// <summary>
        /// True while Prepare or RenderValue change controls, so the change handlers neither render
        /// nor save.
        /// </summary>
        private bool Preparing = false;

        public FieldNumberControl()
        {
            InitializeComponent();
            Logger.Debug("Number.Constructor");
        }

        public FieldNumberControl(bool allowHexadecimal, bool allowDecimal)
        {
            InitializeComponent();
            Logger.Debug("Number.Constructor({0},{1})", allowHexadecimal, allowDecimal);
            this.allowHexadecimal = allowHexadecimal;
            this.allowDecimal = allowDecimal;
        }

        protected override void Prepare()
        {
            if (Utils.InDesignMode())
            {
                return;
            }

            Logger.Debug("Number.Prepare");
            Preparing = true;
            rbHexaDecimal.Enabled = allowHexadecimal;
            // Decimal stays usable when hexadecimal is not allowed, so one base can always be
            // chosen, and the box then starts in decimal.
            rbDecimal.Enabled = allowDecimal || !allowHexadecimal;
            rbDecimal.Checked = !allowHexadecimal;
            rbHexaDecimal.Checked = allowHexadecimal;

            // Min value defined in XML?
            try
            {
                // If reading or parsing throws, for example because the attribute is missing, the
                // default is used: 0 here and UInt32.MaxValue for max below.
                MinValue = BinConvert.ParseUInt(xmlNodeField.Attributes["min"].Value);
            }
            catch (Exception)
            {
                MinValue = 0;
            }
            Logger.Debug("MinValue={0}", MinValue);

            // Max value defined in XML
            try
            {
                MaxValue = BinConvert.ParseUInt(xmlNodeField.Attributes["max"].Value);
            }
            catch (Exception)
            {
                MaxValue = UInt32.MaxValue;
            }
            Logger.Debug("MaxValue={0}", MaxValue);

            // Calculate the size (in bits) of the numeric field
            if (lengthBits == 0)
            {
                // Width sources are tried in order until one gives a non-zero width: the run of
                // consecutive set bits in the bitmap, then 8 times the register's "size"
                // attribute, then BinConvert.SparseBitcount of MaxValue.
                lengthBits = BinUtils.CountConsecutiveOnes(bitmap);
            }
            if (lengthBits == 0)
            {
                try
                {
                    lengthBits = 8 * BinConvert.ParseInt(xmlNodeRegister.Attributes["size"].Value);
                }
                catch
                {
                    lengthBits = 0;
                }
            }
            if (lengthBits == 0)
            {
                try
                {
                    lengthBits = BinConvert.SparseBitcount((int)(MaxValue));
                }
                catch
                {
                    lengthBits = 0;
                }
            }
            Logger.Debug("BitCount={0}", lengthBits);

            if (lengthBits == 0)
            {
                // When no source gives a width, one bit is assumed, so lengthBytes is at least 1.
                lengthBits = 1;
            }

            // Rounds up to whole bytes, e.g. 12 bits gives (12 + 7) / 8 = 2.
            lengthBytes = (lengthBits + 7) / 8;
            Logger.Debug("ByteCount={0}", lengthBytes);

            // Texte
            rbHexaDecimal.Text = T._("Hexadecimal");
            rbDecimal.Text = T._("Decimal");
            if (lengthBits == 0)
            {
                lbLength.Text = "";
            }
            else
            {
                lbLength.Text = String.Format(T._("Value on {0} bits"), lengthBits);
            }

            Logger.Debug("Number field prepared bytes={0}, bits={1}, register={2}, bitmap={3}", lengthBytes, lengthBits, register.Value.ToHex(), bitmap.ToHex());

            Preparing = false;
        }

        protected override void RenderValue()
        {
            if (Utils.InDesignMode())
            {
                return;
            }

            Logger.Debug("Number.RenderValue");
            // Set so that the Text assignment below, which raises TextChanged, is not saved back.
            Preparing = true;

            uint readValue = register.GetUInt32(bitmap);
            if (rbDecimal.Checked)
            {
                // Enough digits for the largest value of the width, e.g. 16 bits gives
                // log10(65536) ≈ 4.82, rounded up to 5.
                eValue.MaxLength = (int)Math.Ceiling(Math.Log10(Math.Pow(2, lengthBits)));
                eValue.Text = String.Format("{0}", readValue);
            }
            else
            {
                // Two hex digits per byte, e.g. 2 bytes allows 4 characters, and at most the
                // eight digits of the uint value.
                eValue.MaxLength = 2 * Math.Min(lengthBytes, sizeof(uint));
                string hex = readValue.ToHex();
                // Keeps the last MaxLength characters, so for an eight-character hex string and a
                // 2-byte field the low 4 digits are shown.
                hex = hex.Substring(8 - eValue.MaxLength);
                eValue.Text = hex;
            }

            Preparing = false;
        }

        // Save value of textbox to register
        private bool SaveValue()
        {
            Logger.Debug("Number.WriteValue");
            // Read first so that the register is written only when the new value differs from it.
            uint currentValue = register.GetUInt32(bitmap);
            uint newValue = 0;

            // décodage de la valeur
            string textBoxString = eValue.Text;
            if (rbDecimal.Checked)
            {
                if (textBoxString.Length == 0)
                {
                    textBoxString = "0";
                }
                try
                {
                    newValue = uint.Parse(textBoxString);
                }
                catch (Exception E)
                {
                    // A parse failure, such as a value too large for uint, leaves the register
                    // unchanged; the caller then puts focus back on the box.
                    MessageBox.Show(this, T._("An exception has occured: {0}", E.Message));
                    return false;
                }
            }
            else
            {
                if (textBoxString.Length == 0)
                {
                    textBoxString = "00";
                }
                try
                {
                    newValue = uint.Parse(textBoxString, NumberStyles.HexNumber);
                }
                catch (Exception E)
                {
                    MessageBox.Show(this, T._("An exception has occured: {0}", E.Message));
                    return false;
                }
            }

            // On ne doit pas dépasser la valeur maximale pour ce champ
            if (newValue < MinValue)
            {
                // Clamped to MinValue..MaxValue, e.g. with max 100 a typed 250 is written as 100
                // while the box still shows 250.
                newValue = MinValue;
            }
            if (newValue > MaxValue)
            {
                newValue = MaxValue;
            }

            // On sauvegarde; the text being typed stays as it is until the box is left
            if (newValue != currentValue)
            {
                register.DoWriteValueMask(bitmap, newValue);
            }

            return true;
        }

        private void rbHexaDecimal_CheckedChanged(object sender, EventArgs e)
        {
            if (Utils.InDesignMode())
            {
                return;
            }

            // A switch raises CheckedChanged on both buttons; only the newly checked one
            // re-renders, showing the value in the new base.
            if (rbHexaDecimal.Checked && !Preparing)
            {
                RenderValue();
            }
        }

        private void rbDecimal_CheckedChanged(object sender, EventArgs e)
        {
            if (Utils.InDesignMode())
            {
                return;
            }

            if (rbDecimal.Checked && !Preparing)
            {
                RenderValue();
            }
        }

        private void eValue_TextChanged(object sender, EventArgs e)
        {
            if (Utils.InDesignMode())
            {
                return;
            }

            if (Preparing)
            {
                return;
            }

            if (!Writable)
            {
                return;
            }

            // Saves on every keystroke; on failure focus goes back to the box.
            if (!SaveValue())
            {
                eValue.Focus();
            }
        }

        private void eValue_Validating(object sender, CancelEventArgs e)
        {

            if (rbDecimal.Checked)
            {
                if (!Utils.IsValidDec(eValue.Text))
                {
                    // Cancelling keeps focus in the box until the text is valid for the selected
                    // base.
                    e.Cancel = true;
                }
            }
            else
            {
                if (!Utils.IsValidHex(eValue.Text))
                {
                    e.Cancel = true;
                }
            }

            // A valid text is shown again as saved, padded and limited to the field.
            if (!e.Cancel)
            {
                RenderValue();
            }
        }
    }
}
