/*
 * Edits the reader's protection register through three exclusive choices: none, a PIN code, or
 * locked. ControlRenderValue reads the register and sets the radio buttons and PIN box, and
 * ControlSaveValue writes back what they show. Every change to a button or the box goes through
 * FieldChanged to ControlSaveValue, but only once Prepared is true. A register in the Protect
 * state disables the whole page and is never written.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MultiConf.Classes;
using VeldaNix.LibCs;

namespace MultiConf.Controls
{
    /// <summary>
    /// Security page of an RFID scanner (USB HID) reader. The reader keeps its protection in
    /// register 0x6F (111), which RFIDScanner.Handshaking reads: no value = no protection, two
    /// bytes 0000..FFFE = the PIN code asked before a configuration is written (ReaderHid takes it
    /// as four hex digits), FFFF = locked (the configuration can't be changed any more).
    /// </summary>
    public class Iwm2ControlHidSecurity : Iwm2ControlAbstract
    {
        /// <summary>
        /// Key into the inherited registers collection, used by SecurityReg.
        /// </summary>
        public const uint SecurityRegister = 0x6F;

        private Panel pTitle;
        private Label lbTitle;
        private RadioButton rbNone;
        private RadioButton rbPin;
        private RadioButton rbLocked;
        private TextBox ePin;
        private Label lbLockedHelp;

        public Iwm2ControlHidSecurity()
        {
            InitializeComponent();
        }

        private Register SecurityReg
        {
            get { return registers[SecurityRegister]; }
        }

        protected override void ControlRenderValue()
        {
            Register r = SecurityReg;
            // Disabled rather than hidden, so the current protection stays readable.
            if (r.WriteState == Register.RegisterWriteState.Protect)
                Enabled = false;

            // A value counts only when the register is set to be written; any other state shows as
            // no protection.
            byte[] value = (r.WriteState == Register.RegisterWriteState.WriteValue) ? r.Value : null;
            ePin.Text = "";
            // Clears a red mark left by an earlier rejected PIN.
            ePin.BackColor = SystemColors.Window;
            if (value != null && value.Length == 2 && value[0] == 0xFF && value[1] == 0xFF)
            {
                rbLocked.Checked = true;
            }
            else if (value != null && value.Length == 2)
            {
                // Any other two-byte value is a PIN; for example bytes 12 34 show as the digits
                // 1234.
                rbPin.Checked = true;
                ePin.Text = BinConvert.ToHex(value);
            }
            else
            {
                rbNone.Checked = true;
            }
            // The PIN box is editable only while the PIN choice is checked.
            ePin.Enabled = rbPin.Checked;
        }

        protected override void ControlSaveValue()
        {
            Register r = SecurityReg;
            // Runs before the Protect check, so the box still follows the radio buttons on a
            // protected register.
            ePin.Enabled = rbPin.Checked;
            if (r.WriteState == Register.RegisterWriteState.Protect)
                return;

            if (rbNone.Checked)
            {
                // Only a value set before is erased, so looking at the page changes nothing.
                if (r.WriteState == Register.RegisterWriteState.WriteValue)
                    r.DoEraseToDefault();
            }
            else if (rbLocked.Checked)
            {
                r.DoWriteValue(new byte[] { 0xFF, 0xFF });
            }
            else
            {
                // Only exactly four characters are parsed; any other length gives null and the red
                // mark below.
                byte[] pin = (ePin.Text.Length == 4) ? BinConvert.ParseHex(ePin.Text) : null;
                // FFFF is refused here because the register reads it as locked; "00A1" passes and
                // writes bytes 00 A1.
                if (pin == null || (pin[0] == 0xFF && pin[1] == 0xFF))
                {
                    ePin.BackColor = Color.Red;
                    // The register keeps its previous value while the box is red.
                    return;
                }
                ePin.BackColor = SystemColors.Window;
                r.DoWriteValue(pin);
            }
        }

        /// <summary>
        /// Setting Checked or Text during rendering raises these events too; SaveValue runs only
        /// when Prepared is true.
        /// </summary>
        private void FieldChanged(object sender, EventArgs e)
        {
            // Of two radio buttons that change together, only the checked one saves.
            if (sender is RadioButton && !((RadioButton)sender).Checked)
                return;
            if (Prepared)
                SaveValue();
        }

        private void InitializeComponent()
        {
            pTitle = new Panel();
            lbTitle = new Label();
            rbNone = new RadioButton();
            rbPin = new RadioButton();
            rbLocked = new RadioButton();
            ePin = new TextBox();
            lbLockedHelp = new Label();
            SuspendLayout();

            pTitle.BackColor = Color.FromArgb(174, 141, 128);
            pTitle.Dock = DockStyle.Top;
            pTitle.Height = 28;
            pTitle.Controls.Add(lbTitle);
            lbTitle.ForeColor = Color.White;
            lbTitle.AutoSize = true;
            lbTitle.Location = new Point(6, 5);
            lbTitle.Text = T._("Reader protection");

            rbNone.Name = "rbNone";
            rbNone.Text = T._("No protection");
            rbNone.Location = new Point(12, 40);
            rbNone.Size = new Size(400, 24);
            rbPin.Name = "rbPin";
            rbPin.Text = T._("PIN code (4 hex digits)");
            rbPin.Location = new Point(12, 72);
            rbPin.Size = new Size(260, 24);
            ePin.Name = "ePin";
            ePin.MaxLength = 4;
            ePin.CharacterCasing = CharacterCasing.Upper;
            ePin.Location = new Point(280, 70);
            ePin.Size = new Size(80, 26);
            rbLocked.Name = "rbLocked";
            rbLocked.Text = T._("Locked");
            rbLocked.Location = new Point(12, 104);
            rbLocked.Size = new Size(400, 24);
            lbLockedHelp.Text = T._("A locked reader refuses every later configuration.");
            lbLockedHelp.ForeColor = Color.FromArgb(216, 10, 29);
            lbLockedHelp.Location = new Point(32, 130);
            lbLockedHelp.Size = new Size(520, 24);

            rbNone.CheckedChanged += FieldChanged;
            rbPin.CheckedChanged += FieldChanged;
            rbLocked.CheckedChanged += FieldChanged;
            ePin.TextChanged += FieldChanged;

            Controls.Add(pTitle);
            Controls.AddRange(new Control[] { rbNone, rbPin, ePin, rbLocked, lbLockedHelp });
            Name = "Iwm2ControlHidSecurity";
            Size = new Size(579, 170);
            ResumeLayout(false);
        }
    }
}
