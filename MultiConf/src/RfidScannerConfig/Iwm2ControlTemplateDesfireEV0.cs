/*
 * Edits one DESFire read template for the scanner: which application, file and byte range to read,
 * and with which key, communication mode and diversification. RenderValue unpacks the template's
 * registers 3 (data location), 5 (authentication) and 6 (diversification data) into the controls,
 * and SaveValue packs the controls back into the same registers through defines.TemplateSet. The
 * Rendering flag is held while values are pushed into controls, so the change events they raise
 * neither rebuild the auth fields nor write half-filled data back. setAuthFieldsUI derives which
 * key, mode and diversification fields are enabled from the chosen auth mode, and several event
 * handlers call it before saving.
 */
using MultiConf.Classes;
using VeldaNix.LibCs;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RfidScannerConfig
{
    public partial class Iwm2ControlTemplateDesfireEV0 : Iwm2ControlTemplateAbstract
    {
        /// <summary>
        /// Members are used directly as indexes into cbAuthMode's items, so their order must follow
        /// the six resource strings loaded into that list; index 0 (None) means no key.
        /// </summary>
        private enum authTypes
        {
            None = 0,
            EV0_DES_3DES2K_All_Firmwares = 1,
            EV0_DES_3DES2K_Firmware_1_69 = 2,
            EV1_DES_3DES2K_Firmware_1_69 = 3,
            EV1_3DES3K_Firmware_1_69 = 4,
            EV1_AES = 5,
        }

        public Iwm2ControlTemplateDesfireEV0()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The same eByteOffset field holds a byte offset for a standard data file and a record
        /// number for a record file; only its label changes.
        /// </summary>
        private void changeByteOffsetLabel()
        {
            if(eReadingStdDataFile.Checked)
            {
                label8.Text = MultiConf.Translations.ByteOffset;
            }
            else
            {
                label8.Text = MultiConf.Translations.RecordNumber;
            }
        }

        /// <summary>
        /// The first switch picks the key length in bytes and whether diversification applies (AES
        /// only); the second picks the wording of the MAC option. A key length of 0 (None or no
        /// selection) disables the key, key number and communication mode fields and forces Plain.
        /// </summary>
        private void setAuthFieldsUI()
        {
            int minMaxSize = 0;
            bool diversificationSupported = false;
            switch(cbAuthMode.SelectedIndex)
            {
                case (int)authTypes.EV0_DES_3DES2K_All_Firmwares:
                case (int)authTypes.EV0_DES_3DES2K_Firmware_1_69:
                case (int)authTypes.EV1_DES_3DES2K_Firmware_1_69:
                {
                    minMaxSize = 16;
                    lbKeyHint.Text = T._("DES or 3DES key (16 bytes)");
                    break;
                }
                case (int)authTypes.EV1_3DES3K_Firmware_1_69:
                {
                    minMaxSize = 24;
                    lbKeyHint.Text = T._("3DES3K key (24 bytes)");
                    break;
                }
                case (int)authTypes.EV1_AES:
                {
                    minMaxSize = 16;
                    diversificationSupported = true;
                    lbKeyHint.Text = T._("AES-128 key (16 bytes)");
                    break;
                }
                default:
                {
                    minMaxSize = 0;
                    lbKeyHint.Text = "";
                    break;
                }
            }
            grpCommunicationMode.Enabled = minMaxSize != 0;
            if(minMaxSize == 0)
            {
                rbPlain.Checked = true;
            }
            eKeyNumber.Enabled = minMaxSize != 0;
            eKeyValue.Enabled = minMaxSize != 0;
            // Key text is hex, two characters per byte, so a 24-byte 3DES3K key holds 48
            // characters; switching to AES cuts it to its first 32 instead of clearing it, and
            // switching to None empties it.
            if(eKeyValue.Text.Length > 2*minMaxSize)
            {
                eKeyValue.Text = eKeyValue.Text.Substring(0, 2 * minMaxSize);
            }
            eKeyValue.MaxLength = 2 * minMaxSize;

            grpDiversificationMode.Enabled = diversificationSupported;
            // saveAuthInformation writes register 6 whenever rbAn10922Diversification is checked,
            // whatever the mode, so it is unchecked here for every non-AES mode.
            if(!diversificationSupported)
            {
                rbNoDiversification.Checked = true;
            }
            // The system id is editable only when AES and AN10922 diversification are both chosen.
            eSystemId.Enabled = diversificationSupported && rbAn10922Diversification.Checked;

            switch (cbAuthMode.SelectedIndex)
            {
                case (int)authTypes.EV0_DES_3DES2K_All_Firmwares:
                case (int)authTypes.EV0_DES_3DES2K_Firmware_1_69:
                {
                    rbMaced.Text = T._("MACed");
                    break;
                }
                case (int)authTypes.EV1_DES_3DES2K_Firmware_1_69:
                case (int)authTypes.EV1_3DES3K_Firmware_1_69:
                case (int)authTypes.EV1_AES:
                {
                    rbMaced.Text = T._("CMACed");
                    break;
                }
                default:
                {
                    rbMaced.Text = T._("MAC or CMAC");
                    break;
                }
            }
        }

        /// <summary>
        /// Any nonzero value selects the record file; RenderValue passes the masked bit 7, so only
        /// 0x00 or 0x80 arrive. Both buttons are cleared first so exactly one ends up checked.
        /// </summary>
        private void changeDataLocFromReadingType(byte readingType)
        {
            //0x80 reading a record in a file -- 0x00 if reading a file
            eReadingStdDataFile.Checked = false;
            eReadingRecordFile.Checked = false;
            if(readingType == 0x00)
            {
                eReadingStdDataFile.Checked = true;
            }
            else
            {
                eReadingRecordFile.Checked = true;
            }
            changeByteOffsetLabel();
        }

        /// <summary>
        /// A null AUT means the template has no authentication register, so the list shows None and
        /// the other fields are left alone.
        /// </summary>
        private void setKeyFields(byte[] AUT, byte[] DIV)
        {
            if(AUT == null)
            {
                cbAuthMode.SelectedIndex = (int)authTypes.None;//no KEY used
                return;
            }
            byte keySize = 0;
            byte keyStartOffset = 0;
            byte algoIndex = 0;
            switch (AUT.Length)
            {
                // The record length alone selects the layout: 9 or 17 bytes is the mode byte plus
                // an 8-byte (single DES) or 16-byte key, 10 or 18 is mode byte, algorithm byte and
                // 8- or 16-byte key, 26 is mode byte, algorithm byte and 24-byte key. An unknown
                // length falls to the default and shows no authentication.
                case 9://EV1 - DES/3DES2K 1 byte IV AES 1 byte IV
                {
                    keySize = 16;
                    keyStartOffset = 1;
                    algoIndex = 1;
                    break;
                }
                case 17://EV0 - DES/3DES2K 16 byte IV
                {
                    keySize = 16;
                    keyStartOffset = 1;
                    algoIndex = 1;
                    break;
                }
                case 10:
                case 18://EV1 - DES/3DES2K/AES 16 bytes IV
                {
                    // The second byte holds the algorithm as written by saveAuthInformation: 1
                    // maps back to EV0 firmware 1.69, 2 to EV1 DES/3DES2K, 3 to AES; any other
                    // value leaves algoIndex 0, so the list ends on None.
                    byte[] aut = AUT;
                    byte byte_02 = aut[1];
                    keySize = 16;
                    keyStartOffset = 2;
                    if (byte_02 == 0x01)
                    {
                        algoIndex = 2;
                    }
                    else if (byte_02 == 0x02)
                    {
                        algoIndex = 3;
                    }
                    else if (byte_02 == 0x03)//AES - Common to EV0 ?
                    {
                        algoIndex = 5;

                        byte byte0 = aut[0];
                        // Bits 4-5 of the mode byte carry the diversification choice;
                        // saveAuthInformation sets 0x10 there for AN10922.
                        int diversification = (byte0 & 0x30);
                        if(diversification == 0x10)
                        {
                            rbAn10922Diversification.Checked = true;
                        }
                        else
                        {
                            rbNoDiversification.Checked = true;
                        }
                    }
                    break;
                }
                // 3DES3K is stored with algorithm byte 2, the same as EV1 DES/3DES2K; only the
                // record length of 26 tells them apart.
                case 26://EV1 - 3DES3K - 24 bytes IV
                {
                    keySize = 24;
                    keyStartOffset = 2;
                    algoIndex = 4;
                    break;
                }
                default:
                {
                    keySize = 0;
                    cbAuthMode.SelectedIndex = (int)authTypes.None;//no KEY used ?
                    break;
                }
            }
            // For an 18-byte record stored = min(16, 18 - 2) = 16; for a 10-byte record it is
            // min(16, 8) = 8.
            if(keySize > 0)
            {
                byte[] key = new byte[keySize];
                // A single DES key is stored on its 8 bytes: both halves of the 16-byte key
                int stored = Math.Min(keySize, AUT.Length - keyStartOffset);
                System.Array.ConstrainedCopy(AUT, keyStartOffset, key, 0, stored);
                if (stored == 8)
                    System.Array.Copy(key, 0, key, 8, 8);
                eKeyValue.Text = BinConvert.ToHex(key);
                eKeyValue.MaxLength = keySize * 2;
                // Setting SelectedIndex raises CbAuthModeSelectedIndexChanged; while Rendering is
                // true that handler only reaches SaveValue, which returns at once.
                cbAuthMode.SelectedIndex = algoIndex;
            }
            if (AUT.Length > 0)
            {
                // The top two bits are the communication mode (0 plain, 1 MACed, 3 encrypted; 2
                // matches no case and leaves the buttons as they were), the low four bits the key
                // number. Example: 0xD3 gives mode 3, encrypted, and key number 3.
                byte reg = (byte)(AUT[0] >> 6);
                byte index = (byte)(AUT[0] & 0x0F);
                switch (reg)
                {
                    case 0x00:
                    {
                        rbPlain.Checked = true;
                        break;
                    }
                    case 0x01:
                    {
                        rbMaced.Checked = true;
                        break;
                    }
                    case 0x03:
                    {
                        rbEncrypted.Checked = true;
                        break;
                    }
                }
                eKeyNumber.Text = VeldaNix.LibCs.BinConvert.ToHex(index);
            }
            // Register 6 is shown as hex whenever present, whether or not diversification is
            // selected.
            if(DIV != null)
            {
                eSystemId.Text = VeldaNix.LibCs.BinConvert.ToHex(DIV);
            }
        }

        public override void RenderValue()
        {
            // Rendering is cleared before the output format control is prepared and rendered,
            // since that control loads its own part of the template.
            Rendering = true;
            byte[] dataLoc = defines.TemplateGet(registers, template, 3, type);
            // Register 3 is decoded only when it has exactly 9 bytes; otherwise the location
            // controls keep their current values.
            if ((dataLoc != null)&&(dataLoc.Length==9))
            {
                // Layout: bytes 0-2 AID big-endian, byte 3 file id in bits 0-6 with the record
                // flag in bit 7, bytes 4-6 offset or record number big-endian, byte 7 size, byte 8
                // alignment in bits 3-7 and bit offset in bits 0-2. Example: byte 8 = 0x1B gives
                // bit offset 3 and alignment 3.
                uint app_id = (uint)((dataLoc[0] << 16) + (dataLoc[1] << 8) + dataLoc[2]);
                ushort file_id = (ushort)(dataLoc[3] & 0x7F);

                byte bitOffset = (byte)(dataLoc[8] & 0x07);
                byte byteAlign = (byte)((dataLoc[8] & 0xF8) >> 3);
                uint byte_offset = (uint)((dataLoc[4] << 16) + (dataLoc[5] << 8) + dataLoc[6]);
                byte size = dataLoc[7];

                byte dataFileOrRecordFlag = (byte)(dataLoc[3] & 0x80);

                // Each value is assigned only inside the control's Minimum..Maximum, as
                // NumericUpDown throws outside it; a stored size of 0, for example, leaves eSize
                // unchanged.
                if ((app_id >= eAid.Minimum)&&(app_id <= eAid.Maximum))
                {
                    eAid.Value = app_id;
                }

                if ((file_id >= eFid.Minimum)&&(file_id <= eFid.Maximum))
                {
                    eFid.Value = file_id;
                }

                if ((byte_offset >= eByteOffset.Minimum) && (byte_offset <= eByteOffset.Maximum))
                {
                    eByteOffset.Value = byte_offset;
                }

                if ((size >= eSize.Minimum) && (size <= eSize.Maximum))
                {
                    eSize.Value = size;
                }

                if ((bitOffset >= eBitOffset.Minimum) && (bitOffset <= eBitOffset.Maximum))
                {
                    eBitOffset.Value = bitOffset;
                }

                if ((byteAlign >= eByteAlignment.Minimum) && (byteAlign <= eByteAlignment.Maximum))
                {
                    eByteAlignment.Value = byteAlign;
                }
                changeDataLocFromReadingType(dataFileOrRecordFlag);
            }
           
            byte[] authentication = defines.TemplateGet(registers, template, 5, type);
            byte[] diversification = defines.TemplateGet(registers, template, 6, type);
            setKeyFields(authentication, diversification);
            // Called here because the handlers skipped it while Rendering was set; it also trims
            // the loaded key text to the chosen mode.
            setAuthFieldsUI();
            Rendering = false;

            outputFormatCommonControl1.Prepare(defines, type, template, registers);
            outputFormatCommonControl1.RenderValue();
        }

        /// <summary>
        /// Index -1 (nothing selected) and 0 (None) need no key; otherwise the text is checked
        /// against MaxLength, which setAuthFieldsUI sets to twice the key's byte count.
        /// </summary>
        private bool isKeyValid()
        {
            if (cbAuthMode.SelectedIndex == -1 || cbAuthMode.SelectedIndex == 0)
            {
                return true;
            }

            return MultiConfUtils.isKeyValid(eKeyValue.Text, eKeyValue.MaxLength);
        }

        public void saveAuthInformation()
        {
            // Without a key register 5 is cleared; register 6 is left as it is.
            if (cbAuthMode.SelectedIndex == -1 || cbAuthMode.SelectedIndex == 0)
            {
                defines.TemplateSet(registers, template, 5, null);
                Logger.Trace("No auth, returning");
                return;
            }

            if (!isKeyValid())
            {
                // The message box appears only once the full length is typed; shorter input just
                // turns red, so typing is not interrupted on every key.
                if (eKeyValue.Text.Length == eKeyValue.MaxLength)
                {
                    MessageBox.Show(this, MultiConf.Translations.InvalidKeyValue, MultiConf.Translations.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                eKeyValue.BackColor = Color.Red;
                return;
            }

            eKeyValue.BackColor = SystemColors.Window;
            // An odd number of hex digits cannot form whole bytes, so nothing is written and the
            // field turns red.
            if (eSystemId.Text.Length % 2 != 0)
            {
                eSystemId.BackColor = Color.Red;
                return;
            }
            eSystemId.BackColor = SystemColors.Window;

            byte keySize = 0;
            byte reg = 0;
            byte algoIndex = 0;
            byte dataSize = 0;
            // dataSize is the whole register: mode byte, optional algorithm byte, key. algoIndex 0
            // marks EV0 all firmwares, which has no algorithm byte, giving 1 + 16 = 17; the others
            // are 2 + key length, the lengths setKeyFields decodes.
            switch (cbAuthMode.SelectedIndex)
            {
                case (int)authTypes.EV0_DES_3DES2K_All_Firmwares:
                {
                    keySize = 16;
                    dataSize = 17;
                    algoIndex = 0;
                    break;
                }
                case (int)authTypes.EV0_DES_3DES2K_Firmware_1_69:
                {
                    keySize = 16;
                    dataSize = 18;
                    algoIndex = 1;
                    break;
                }
                case (int)authTypes.EV1_DES_3DES2K_Firmware_1_69:
                {
                    keySize = 16;
                    dataSize = 18;
                    algoIndex = 2;
                    break;
                }
                case (int)authTypes.EV1_3DES3K_Firmware_1_69:
                {
                    keySize = 24;
                    dataSize = 26;
                    algoIndex = 2;
                    break;
                }
                case (int)authTypes.EV1_AES:
                {
                    keySize = 16;
                    dataSize = 18;
                    algoIndex = 3;
                    if(rbAn10922Diversification.Checked)
                    {
                        // Bit 4 marks AN10922 diversification, and only the AES mode sets it.
                        reg |= 0x10;
                    }
                    break;
                }
                default:
                {
                    keySize = 0;
                    break;
                }
            }

            // MACed puts 01 in the top two bits, encrypted 11, plain leaves 00.
            if (rbMaced.Checked)
            {
                reg = (byte)(reg | 0x40);
            }
            else if (rbEncrypted.Checked)
            {
                reg = (byte)(reg | 0xC0);
            }

            // An odd-length hex number gets a leading zero: "A" becomes "0A", 0x0A, masked to the
            // low four bits. Example: AES, encrypted, AN10922, key 3 gives 0x10 | 0xC0 | 0x03 =
            // 0xD3.
            if (eKeyNumber.Text.Length % 2 == 0)
            {
                reg = (byte)(reg | (VeldaNix.LibCs.BinConvert.HexToByte(eKeyNumber.Text) & 0x0f));
            }
            else
            {
                reg = (byte)(reg | (VeldaNix.LibCs.BinConvert.HexToByte("0" + eKeyNumber.Text) & 0x0f));
            }

            if (keySize > 0)
            {
                byte[] AUT = new byte[dataSize];
                AUT[0] = reg;
                byte[] key = VeldaNix.LibCs.BinConvert.HexToBytes(eKeyValue.Text);
                byte src_offset = 0x00;
                if(algoIndex == 0)
                {
                    src_offset = 0x01;
                }
                else
                {
                    AUT[1] = algoIndex;
                    src_offset = 0x02;
                }

                // When the parsed key is shorter than the mode needs, the copy is skipped and
                // register 5 keeps its previous value.
                if(keySize > key.Length)
                {
                    MessageBox.Show(this, String.Format("There was an internal error, the request key length ({0}) is greater than the defined key ({1})", keySize, key.Length));
                    return;
                }
                System.Array.ConstrainedCopy(key, 0, AUT, src_offset, keySize);
                defines.TemplateSet(registers, template, 5, AUT);
            }

            // Register 6 is written only when AN10922 is checked, from hex text of any even
            // length, empty included.
            if(rbAn10922Diversification.Checked)
            {
                byte[] DIV = VeldaNix.LibCs.BinConvert.HexToBytes(eSystemId.Text);
                defines.TemplateSet(registers, template, 6, DIV);
            }
        }

        public override void SaveValue()
        {
            // This guard lets every handler call SaveValue unconditionally.
            if (Rendering) return;

            byte[] dataLoc = new byte[0x09];
            // The output format control saves first, whether or not the location fields below are
            // valid.
            outputFormatCommonControl1.SaveValue();
            byte[] dfaid;
            // In Hexadecimal mode the control's text is hex digits; an odd count gets a leading
            // zero so whole bytes are parsed: "ABC" becomes 0x0A 0xBC.
            if (eAid.Text.Length % 2 == 0)
            {
                dfaid = VeldaNix.LibCs.BinConvert.HexToBytes(eAid.Text);
            }
            else
            {
                dfaid = VeldaNix.LibCs.BinConvert.HexToBytes("0" + eAid.Text);
            }
            byte dffid;
            if (eFid.Text.Length % 2 == 0)
            {
                dffid = VeldaNix.LibCs.BinConvert.HexToByte(eFid.Text);
            }
            else
            {
                dffid = VeldaNix.LibCs.BinConvert.HexToByte("0" + eFid.Text);
            }

            // Parsed bytes are right-aligned into the three AID bytes: 0x0A 0xBC becomes 00 0A BC.
            // More than three bytes shows an error, zeroes the AID and saving goes on.
            if (dfaid.Length < 2)
            {
                dataLoc[0] = 0;
                dataLoc[1] = 0;
                dataLoc[2] = dfaid[0];
            }
            else if (dfaid.Length < 3)
            {
                dataLoc[0] = 0;
                dataLoc[1] = dfaid[0];
                dataLoc[2] = dfaid[1];
            }
            else if (dfaid.Length == 3)
            {
                dataLoc[0] = dfaid[0];
                dataLoc[1] = dfaid[1];
                dataLoc[2] = dfaid[2];
            }
            else
            {
                MessageBox.Show(this, MultiConf.Translations.ApplicationIdentifierInvalid, MultiConf.Translations.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                dataLoc[0] = 0;
                dataLoc[1] = 0;
                dataLoc[2] = 0;
            }
            dataLoc[3] = dffid;
            // Bit 7 of the file id byte marks a record file, the bit RenderValue reads back.
            if (eReadingRecordFile.Checked)
            {
                dataLoc[3] = (byte)(dataLoc[3] | 0x80);
            }

            // The decimal offset text is converted to bytes and right-aligned into bytes 4-6 the
            // same way as the AID.
            byte[] files_offset = BinConvert.DecimalASCII_to_BYTEArray(eByteOffset.Text);
            if (files_offset.Length < 2)
            {
                dataLoc[4] = 0;
                dataLoc[5] = 0;
                dataLoc[6] = files_offset[0];
            }
            else if (files_offset.Length < 3)
            {
                dataLoc[4] = 0;
                dataLoc[5] = files_offset[0];
                dataLoc[6] = files_offset[1];
            }
            else if (files_offset.Length == 3)
            {
                dataLoc[4] = files_offset[0];
                dataLoc[5] = files_offset[1];
                dataLoc[6] = files_offset[2];
            }
            else
            {
                MessageBox.Show(this, MultiConf.Translations.ByteOffsetFieldInvalid, MultiConf.Translations.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                dataLoc[4] = 0;
                dataLoc[5] = 0;
                dataLoc[6] = 0;
            }

            byte[] maxRDSize = BinConvert.DecimalASCII_to_BYTEArray(eSize.Text);
            // Size must fit one byte; otherwise an error is shown and byte 7 stays 0 from the
            // allocation.
            if (maxRDSize.Length != 1)
            {
                MessageBox.Show(this, MultiConf.Translations.MaxSizeReadFieldInvalid, MultiConf.Translations.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                dataLoc[7] = maxRDSize[0];
            }

            // The two calls fill byte 8 with the alignment and the bit offset, which RenderValue
            // reads back from bits 3-7 and 0-2.
            dataLoc[8] = 0;
            dataLoc[8] = MultiConf.BitManipulations.setBitsInByte(dataLoc[8], (byte)(eByteAlignment.Value), 0x03);
            dataLoc[8] = MultiConf.BitManipulations.setBitsInByte(dataLoc[8], (byte)(eBitOffset.Value), 0x00);

            // Register 3 is written before the auth data, so it is kept even when
            // saveAuthInformation stops on an invalid key.
            defines.TemplateSet(registers, template, 3, dataLoc);

            saveAuthInformation();
            return;
        }

        /// <summary>
        /// The save happens on validation, but e is never cancelled, so focus can leave with
        /// invalid fields.
        /// </summary>
        private void Iwm2ControlTemplateDesfireEV0Validating(object sender, CancelEventArgs e)
        {
            SaveValue();
        }

        private void RbMacedCheckedChanged(object sender, EventArgs e)
        {
            SaveValue();
        }

        /// <summary>
        /// During rendering the label is set by changeDataLocFromReadingType, so only user clicks
        /// update it here.
        /// </summary>
        private void EReadingStdDataFileClick(object sender, EventArgs e)
        {
            if(!Rendering)
            {
                changeByteOffsetLabel();
            }

            SaveValue();
        }

        private void EReadingRecordFileClick(object sender, EventArgs e)
        {
            if(!Rendering)
            {
                changeByteOffsetLabel();
            }

            SaveValue();
        }

        /// <summary>
        /// While Rendering, RenderValue calls setAuthFieldsUI itself after all fields are loaded.
        /// </summary>
        private void CbAuthModeSelectedIndexChanged(object sender, EventArgs e)
        {
            if(!Rendering)
            {
                setAuthFieldsUI();
            }

            SaveValue();
        }

        private void RbDiversificationCheckedChanged(object sender, EventArgs e)
        {
            if(!Rendering)
            {
                setAuthFieldsUI();
            }

            SaveValue();
        }

        /// <summary>
        /// Shared by numeric ValueChanged, text KeyUp and mode radio Click events, so every
        /// keystroke in the key or system id fields rebuilds the auth UI and saves.
        /// </summary>
        private void saveData(object sender, EventArgs e)
        {
            if (!Rendering)
            {
                setAuthFieldsUI();
            }
            SaveValue();
        }
    }
}
