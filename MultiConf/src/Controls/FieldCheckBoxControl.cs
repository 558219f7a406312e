/*
 * Shows one register bit as a pair of On/Off radio buttons: Prepare clears both, RenderValue
 * checks the one matching register.GetBit(bitmap), and each button's CheckedChanged handler writes
 * the bit back when its own button becomes checked and the field is Writable.
 */
using VeldaNix.LibCs;
using System;
using System.Windows.Forms;

namespace MultiConf.Controls
{
    public partial class FieldCheckBoxControl : FieldBaseControl
    {
        // Whether or not the radio buttons are being set programmatically
        private bool IsInit;

        /// <summary>
        /// Default constructor (for design-time)
        /// </summary>
        public FieldCheckBoxControl()
            : base()
        {
            InitializeComponent();
        }

        protected override void Prepare()
        {
            IsInit = true;
            On.Checked = Off.Checked = false;
            IsInit = false;
        }

        protected override void RenderValue()
		{
            // Checking one button unchecks the other and fires both handlers, so IsInit makes them
            // skip the write and showing a value never writes it back.
            IsInit = true;

            if (register.GetBit(bitmap))
            {
                On.Checked = true;
            }
            else
            {
                Off.Checked = true;
            }

            IsInit = false;
		}

        private void OnCheckedChanged(object sender, EventArgs e)
        {
            if (On.Checked && !IsInit && Writable) 
            {
                register.DoWriteValueBit(bitmap, 0, true);
            }
        }

        private void OffCheckedChanged(object sender, EventArgs e)
        {
            if (Off.Checked && !IsInit && Writable) 
            {
                register.DoWriteValueBit(bitmap, 0, false);
            }
        }
    }
}
