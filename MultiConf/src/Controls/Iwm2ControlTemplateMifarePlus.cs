/*
 * Edits template register 5 as a 17-byte block: byte 0 holds the key choice in bit 7 and a read
 * mode in its low bits, and bytes 1 to 16 hold the AES key. ControlRenderValue fills the UI from
 * that block, and ControlSaveValue rebuilds the block from the UI. Both then hand the same
 * defines, registers and template to the location and output-format sub-controls. Nearly every UI
 * event, and Validating, calls SaveValue, so changes are stored as they are made.
 */
using System;
using System.Windows.Forms;
using VeldaNix.LibCs;

namespace MultiConf.Controls
{
	public partial class Iwm2ControlTemplateMifarePlus : Controls.Iwm2ControlTemplateAbstract
	{
        private int[] forbidenReadIndex = {0, 3};

        public Iwm2ControlTemplateMifarePlus()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
        }

        /// <summary>
        /// Masking with 0x07 keeps only the low three bits, so the key bit is ignored and reduced
        /// is always 0 to 7, within INDEX. For example, AUTH 0x81 gives reduced 1 and list index 4.
        /// </summary>
        private void setReadModeListIndex(byte AUTH)
        {
            byte reduced = (byte)(AUTH & 0x07);
            int[] INDEX = { 2, 4, 5, 1, 6, 7, 8, 9 };
            if (reduced < 0 || reduced >= INDEX.Length)
                return;
            cbReadMode.SelectedIndex = INDEX[reduced];
        }

        /// <summary>
        /// An empty selection (-1) and list entries 0 and 3 have no read-mode value, so they count
        /// as forbidden.
        /// </summary>
        private bool isForbidenReadMode()
        {
            int[] FORBID = { 0, 3 };
            int readModeIndex = cbReadMode.SelectedIndex;
            if (readModeIndex == -1)
            {
                return true;
            }
            for (int i = 0; i < FORBID.Length; ++i)
            {
                if (FORBID[i] == readModeIndex)
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Inverse of setReadModeListIndex: list index 4 gives mode 1, which setReadModeListIndex
        /// maps back to index 4. A return of -1 means the read-mode bits are left clear.
        /// </summary>
        private int getReadModeFromUI()
        {
            if (isForbidenReadMode())
            {
                return -1;
            }
            int[] INDEX = { -1, 3, 0, -1, 1, 2, 4, 5, 6, 7 };
            int readModeIndex = cbReadMode.SelectedIndex;
            if (readModeIndex > INDEX.Length)
            {
                return -1;
            }
            return INDEX[readModeIndex];
        }
        /// <summary>
		/// Affiche à l'écran la valeur du template
		/// </summary>
		protected override void ControlRenderValue()
		{
            // READ BLOCK
            byte[] rb = defines.TemplateGet(registers, template, 5, type);
            // Only a full 17-byte block is shown. Otherwise the UI keeps its current values, and
            // the sub-controls still render.
            if ((null != rb) && (17 == rb.Length))
            {
                // Bit 7 set means key B, as saved below.
                rbKeyB.Checked = ((rb[0] & 0x80) != 0);
                // Setting Checked here, and SelectedIndex in setReadModeListIndex, raises the
                // change handlers below, so SaveValue runs during rendering.
                rbKeyA.Checked = !rbKeyB.Checked;
                setReadModeListIndex(rb[0]);
                // Sixteen bytes from offset 1 become 32 hex characters, which is the length
                // ControlSaveValue requires.
                tbAESKey.Text = BinConvert.ToHex(rb, 1, 16);
            }
            controlTemplateMifareLocation1.Prepare(defines, type, template, registers, options);
            controlTemplateMifareLocation1.RenderValue();
            controlTemplatesOutputFormat1.Prepare(defines, type, template, registers, options);
            controlTemplatesOutputFormat1.RenderValue();
		}

        /// <summary>
        /// True only for exactly 32 hex characters.
        /// </summary>
        private bool isKeyOK()
        {
            if (tbAESKey.Text.Equals(""))
            {
                return false;
            }
            if (32 != tbAESKey.Text.Length)
            {
                return false;
            }
            for (int i = 0; i < tbAESKey.Text.Length; i++)
            {
                if (!BinConvert.IsHex(tbAESKey.Text[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
		/// Sauvegarde les données entrées dans les passés au controle via Prepare dans le registre de l'IWM2
		/// </summary>
		protected override void ControlSaveValue()
        {
            // READ BLOCK
            byte[] rb = new byte[17];

            // Authentication method
            rb[0] = 0x00;
            if (rbKeyB.Checked)
                rb[0] |= 0x80;
            int readMode = getReadModeFromUI();
            if (-1 != readMode)
            {
                // The read mode is written into byte 0 at bit offset 0, which is where
                // setReadModeListIndex reads it back.
                rb[0] = Classes.BitManipulations.setBitsInByte(rb[0], (byte)readMode, 0);
            }
            
            // At 32 characters, isKeyOK can fail only on a non-hex character. Any other length
            // writes nothing and shows no message, so a partly typed key leaves the register
            // unchanged.
            if ((!isKeyOK()) && (32 == tbAESKey.TextLength))
            {
                MessageBox.Show(
                    this,
                    T._("The AES key must be a 16-byte value"),
                    T._("Please correct your inputs"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
            }
            else if (32 == tbAESKey.TextLength)
            {
                byte[] key = BinConvert.HexToBytes(tbAESKey.Text);
                if (key.Length != 16)
                {
                    MessageBox.Show(
                    this,
                    T._("The AES key must be a 16-byte value"),
                    T._("Please correct your inputs"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                    );
                }
                else
                {
                    for (int i = 0; i < key.Length; i++)
                    {
                        rb[i + 1] = key[i];
                    }
                    // The register is written only on this path, after a 16-byte key has been
                    // copied into bytes 1 to 16.
                    defines.TemplateSet(registers, template, 5, rb);
                }
            }
            // The sub-controls are saved whether or not the block was written.
            controlTemplatesOutputFormat1.SaveValue();
            controlTemplateMifareLocation1.SaveValue();
        }

        /// <summary>
        /// Saving on Validating stores the current inputs when focus leaves the control.
        /// </summary>
        void Iwm2ControlTemplateMifarePlusValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SaveValue();
        }

        void RbReadingEncryptedCheckedChanged(object sender, EventArgs e)
        {
            SaveValue();
        }

        void RbReadingPlainCheckedChanged(object sender, EventArgs e)
        {
            SaveValue();
        }

        void RbMAConCommandCheckedChanged(object sender, EventArgs e)
        {
            SaveValue();
        }

        void RbNoMACOnCommandCheckedChanged(object sender, EventArgs e)
        {
            SaveValue();
        }

        void RbMACOnResponseCheckedChanged(object sender, EventArgs e)
        {
            SaveValue();
        }

        void RbNoMACOnResponseCheckedChanged(object sender, EventArgs e)
        {
            SaveValue();
        }

        void RbKeyACheckedChanged(object sender, EventArgs e)
        {
            SaveValue();
        }

        void RbKeyBCheckedChanged(object sender, EventArgs e)
        {
            SaveValue();
        }

        /// <summary>
        /// Saves after every keystroke, but the block is stored only once the text reaches 32
        /// characters.
        /// </summary>
        void TbAESKeyKeyUp(object sender, KeyEventArgs e)
        {
            SaveValue();
        }

        void CbReadModeSelectedIndexChanged(object sender, EventArgs e)
        {
            SaveValue();
        }
    } /* class Iwm2ControlTemplateMifarePlus */
}
