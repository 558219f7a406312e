/*
 * Edits a register field as a raw byte string in hexadecimal. Prepare takes the allowed byte
 * length from the field's XML and sizes the box, and RenderValue shows the masked register bytes
 * fitted to that length with BinUtils.EnsureSize. Each text change is parsed and written straight
 * back through the mask, while the Preparing flag keeps programmatic updates from being saved.
 */
using System;
using System.Windows.Forms;

using VeldaNix.LibCs;
using MultiConf.Classes;
using System.ComponentModel;

namespace MultiConf.Controls
{
    public partial class FieldRawControl : FieldBaseControl
    {
        /// <summary>
        /// Allowed field length in bytes, set by Prepare and used for display and saving.
        /// </summary>
        int MaxSize;
        int MinSize;

        Be.Windows.Forms.ByteCollection CurrentValue = new Be.Windows.Forms.ByteCollection();

        public FieldRawControl()
        {
            InitializeComponent();

            Height = 31;
        }

        protected override void RenderValue()
        {
            Preparing = true;

            byte[] value = register.GetValue(bitmap);
            value = BinUtils.EnsureSize(value, MinSize, MaxSize);

            eHexBox.Text = value.ToHex();

            Preparing = false;
        }

        private bool Preparing = false;

        protected override void Prepare()
        {
            Preparing = true;

            // Defaults to 0 to 32 bytes; "size" sets both bounds, then "minlength" and "maxlength"
            // each override one. A read that throws keeps the earlier value.
            MinSize = 0;
            MaxSize = 32;
            try
            {
                MinSize = BinConvert.ParseInt(xmlNodeField.Attributes["size"].Value);
                MaxSize = BinConvert.ParseInt(xmlNodeField.Attributes["size"].Value);
            }
            catch (Exception)
            {
            }
            try
            {
                MinSize = BinConvert.ParseInt(xmlNodeField.Attributes["minlength"].Value);
            }
            catch (Exception)
            {
            }
            try
            {
                MaxSize = BinConvert.ParseInt(xmlNodeField.Attributes["maxlength"].Value);
            }
            catch (Exception)
            {
            }

            // In case there is a problem with the XML file, stop here
            if (MaxSize == 0 || MaxSize < MinSize) {
                // With an unusable range the box keeps its designer length and width.
                Preparing = false;
                return;
            }

            eHexBox.MaxLength = 2 * MaxSize;
            // Two characters per byte, about 8 pixels each, e.g. 4 bytes gives 8 characters and a
            // width of 74.
            eHexBox.Width = 10 + 8 * eHexBox.MaxLength;

            Preparing = false;
        }

        private bool SaveValue()
        {
            string s = eHexBox.Text;
            byte[] value = null;

            // Les champs sont à longueur fixe, or le textbox peut retourner moins d'octets si on efface les derniers zéros ici
            // Il faut donc normaliser à la longueur du champ
            if (s.Length != 0)
            {
                try {
                    if (s.Length % 2 == 1) {
                        // An odd digit count is padded on the left, so "ABC" becomes "0ABC", the
                        // bytes 0x0A 0xBC.
                        s = "0" + s;
                    }
                    value = BinConvert.HexToBytes(s);
                }
                catch (Exception E) {
                    MessageBox.Show(this, T._("An exception has occured: {0}", E.Message));
                    return false;
                }
                value = BinUtils.EnsureSize(value, MinSize, MaxSize);
            }


            // On sauvegarde
            if (Writable)
            {
                Logger.Debug("Raw:bitmap={0},value={1}", bitmap.ToHex(), value.ToHex());
                register.DoWriteValueMask(bitmap, value);
            }

            return true;

        }



        private void eHexBox_TextChanged(object sender, EventArgs e)
        {
            if (Preparing)
            {
                return;
            }

            if (!Writable)
            {
                return;
            }

            if (!SaveValue())
            {
                eHexBox.Focus();
            }
        }

        private void eHexBox_Validating(object sender, CancelEventArgs e)
        {
            if (!Utils.IsValidHex(eHexBox.Text))
            {
                // Cancelling keeps focus in the box until the text is valid hexadecimal.
                e.Cancel = true;
            }
        }
    }
}
