/*
 * Edits a register's whole byte value in a hex box, within length limits read from the field's
 * minlength and maxlength attributes. Prepare copies register.Value into a byte provider: a
 * fixed-size one when both limits are equal, otherwise a growable one capped at the maximum.
 * SaveContent rebuilds a byte array from the provider, sized by the same limits, and writes it
 * when the field is Writable. It runs when the hex box or the control loses focus and on every
 * caret move. RenderValue does nothing, so a later change to the register is not shown in the box.
 */
using System;
using System.Windows.Forms;

using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;
using Be.Windows.Forms;

namespace MultiConf
{
    public partial class FieldRawControl : FieldBaseControl
    {
        // Current value in the control
        private ByteCollection CurrentValue = new ByteCollection();

        // Length constraints
        private int MaximumLength = 0;
        private int MinimumLength = 0;

        /// <summary>
        /// Default constructor (for design-time)
        /// </summary>
        public FieldRawControl()
            : base()
        {
            InitializeComponent();
        }

        protected override void RenderValue()
        {
            // We don't render the value in the control here as we don't handle DataChanges with this control
        }

		protected override void Prepare()
		{
            // These defaults are kept when an attribute is missing or can't be parsed: no minimum
            // and a 32-byte maximum.
            MinimumLength = 0;
            MaximumLength = 32;
            
            try
            {
                MinimumLength = BinConvert.ParseInt(xmlNodeField.Attributes["minlength"].Value);
            }
            catch (Exception) {}
            
            try
            {
                MaximumLength = BinConvert.ParseInt(xmlNodeField.Attributes["maxlength"].Value);
            }
            catch (Exception) { }

            // With no usable maximum no provider is set here; while ByteProvider is null,
            // SaveContent returns false and writes nothing.
            if ((MaximumLength == 0) || (MaximumLength < MinimumLength))
                return;

            if (MaximumLength == MinimumLength)
            {
                byte[] registerValue = register.Value;
                // Fixed length: the value is cut or zero-padded to exactly MaximumLength, so 6
                // bytes with both limits at 8 become those 6 bytes plus 2 zeros.
                if ((registerValue == null) || (registerValue.Length != MaximumLength))
                {
                    byte[] newValue = new byte[MaximumLength];
                    for (int i = 0; i < MaximumLength; i++)
                    {
                        if ((registerValue != null) && (i < registerValue.Length))
                            newValue[i] = registerValue[i];
                    }
                    registerValue = newValue;
                }

                DynamicFixByteProvider newByteProvider = new DynamicFixByteProvider(registerValue);
                hexBox1.ByteProvider = newByteProvider;
            }
            else
            {
                byte[] registerValue = register.Value;
                // Variable length: a value shorter than MinimumLength is zero-padded up to it;
                // otherwise it is used as is.
                if ((registerValue == null) || (registerValue.Length < MinimumLength))
                {
                    byte[] newValue = new byte[MinimumLength];
                    for (int i = 0; i < MinimumLength; i++)
                    {
                        if ((registerValue != null) && (i < registerValue.Length))
                            newValue[i] = registerValue[i];
                    }
                    registerValue = newValue;
                }

                DynamicByteProvider newByteProvider = new DynamicByteProvider(registerValue);
                newByteProvider.MaximumLength = MaximumLength;
                hexBox1.ByteProvider = newByteProvider;
            }

		}

        private bool SaveContent()
        {
            if (hexBox1.ByteProvider == null)
                return false;

            byte[] newValue;

            if (MaximumLength == MinimumLength)
            {
                DynamicFixByteProvider b = hexBox1.ByteProvider as DynamicFixByteProvider;

                newValue = new byte[MaximumLength];
                for (int i = 0; i < MaximumLength; i++)
                {
                    if ((b != null) && (i < b.Length))
                        newValue[i] = b.Bytes[i];
                }
            }
            else
            {
                DynamicByteProvider b = hexBox1.ByteProvider as DynamicByteProvider;

                // The saved length is the box's length clamped to the range MinimumLength to
                // MaximumLength, so limits of 2 and 16 with 1 byte typed save that byte plus one
                // zero.
                int j = MinimumLength;
                if ((b != null) && (b.Length > j))
                    j = (int)b.Length;
                if (j > MaximumLength)
                    j = MaximumLength;

                newValue = new byte[j];
                for (int i = 0; i < j; i++)
                {
                    if ((b != null) && (i < b.Length))
                        newValue[i] = b.Bytes[i];
                }
            }

            // Write the new value in the class mother
            if (Writable)
            {
                register.DoWriteValue(newValue, true);
            }

            return true;
        }

        private void HexBox1Leave(object sender, EventArgs e)
        {
            SaveContent();
        }
        
        private void FieldRawControlLeave(object sender, EventArgs e)
        {
            SaveContent();
        }

        private void HexBox1CurrentPositionInLineChanged(object sender, EventArgs e)
        {
            // Saving on each caret move sends edits to the register while the user is still
            // typing.
            SaveContent();
        }
    }
}
