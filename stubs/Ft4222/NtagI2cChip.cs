// Stand-in part of the FT4222 emulation (see FTDI.cs): one NXP NTAG I2C 1k chip, as the I2C master
// of interface A sees it. Block map (16-byte I2C blocks): 0x00 UID + static lock + capability
// container (byte 0 reads 0x04, writing it sets the 7-bit I2C address to value >> 1); 0x01..0x39
// EEPROM; 0x3A configuration registers; 0xF8..0xFB the 64-byte SRAM; 0xFE session registers 0..6
// (masked writes [FE reg mask value], reads [FE reg] then 1 byte; NS_REG = 6 is computed). Any other
// block, or another slave address, is NACKed. The EEPROM and the I2C address are kept in the state
// file (FT4222_STUB_STATE) between runs; SRAM and session registers start from the configuration
// block at each power-on (FT_OpenEx).
// RF side: while pass-through NFC->I2C is on and the SRAM is free, each NS_REG read takes the next
// write from the mailbox "<state file>.rf" (text, one hex line per NFC reader SRAM write of up to
// 64 bytes, zero-padded), as if a reader had written SRAM pages F0..FF over RF: SRAM_I2C_READY,
// I2C_LOCKED and RF_FIELD_PRESENT rise, and fall when I2C reads the last SRAM block (0xFB).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Status = VeldaNix.LibCs.Windows.FTDI.FTDI_FT422.I2C_MasterStatus;

namespace VeldaNix.LibCs.Windows.FTDI
{
    internal class NtagI2cChip
    {
        private const int EepromBlocks = 0x3A + 1;
        private const byte ConfigBlock = 0x3A;
        private const byte SramFirst = 0xF8, SramLast = 0xFB;
        private const byte SessionGroup = 0xFE;
        private const byte PassThroughOn = 0x40, DirNfcToI2c = 0x01;
        private const byte NsEepromBusy = 0x02, NsSramI2cReady = 0x10, NsI2cLocked = 0x40, NsRfField = 0x01;

        private const Status Ack = Status.CONTROLLER_IDLE;
        private const Status AddressNack = Status.CONTROLLER_IDLE | Status.ERROR_CONDITION | Status.ADDRESS_NACK;
        private const Status DataNack = Status.CONTROLLER_IDLE | Status.ERROR_CONDITION | Status.DATA_NACK;

        private readonly string stateFile;
        private byte i2cAddress = 0x55;
        private readonly byte[] eeprom = new byte[EepromBlocks * 16];
        private readonly byte[] sram = new byte[64];
        private readonly byte[] session = new byte[6];
        private byte nsFlags;
        private int eepromBusyPolls;
        private int pendingBlock = -1, pendingRegister = -1;
        private readonly Queue<byte[]> rfWrites = new Queue<byte[]>();

        public static string StateFile
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("FT4222_STUB_STATE");
                return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "ft4222-ntagi2c.state") : path;
            }
        }

        private NtagI2cChip(string stateFile)
        {
            this.stateFile = stateFile;
        }

        public static NtagI2cChip PowerOn()
        {
            NtagI2cChip chip = new NtagI2cChip(StateFile);
            if (File.Exists(chip.stateFile))
                chip.Load();
            else
                chip.Factory();
            Array.Copy(chip.eeprom, ConfigBlock * 16, chip.session, 0, 6);
            return chip;
        }

        // A blank chip: random NXP UID (04 + 6 bytes), no capability container, default configuration.
        private void Factory()
        {
            byte[] uid = new byte[6];
            new Random().NextBytes(uid);
            eeprom[0] = 0x04;
            Array.Copy(uid, 0, eeprom, 1, 6);
            byte[] config = { 0x01, 0x00, 0xF8, 0x48, 0x08, 0x01, 0x00 };
            Array.Copy(config, 0, eeprom, ConfigBlock * 16, config.Length);
            Save();
        }

        private void Load()
        {
            foreach (string raw in File.ReadAllLines(stateFile))
            {
                string[] f = raw.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length != 2 || raw.StartsWith("#"))
                    continue;
                if (f[0] == "i2c-address")
                    i2cAddress = Convert.ToByte(f[1], 16);
                else
                    Array.Copy(Hex(f[1]), 0, eeprom, Convert.ToInt32(f[0], 16) * 16, 16);
            }
        }

        private void Save()
        {
            StringBuilder sb = new StringBuilder("# FT4222 + NTAG I2C stand-in: EEPROM of the emulated chip (block hex)\n");
            sb.AppendFormat("i2c-address {0:X2}\n", i2cAddress);
            for (int b = 0; b < EepromBlocks; b++)
                sb.AppendFormat("{0:X2} {1}\n", b, BitConverter.ToString(eeprom, b * 16, 16).Replace("-", ""));
            File.WriteAllText(stateFile, sb.ToString());
        }

        private static byte[] Hex(string text)
        {
            byte[] b = new byte[text.Length / 2];
            for (int i = 0; i < b.Length; i++)
                b[i] = Convert.ToByte(text.Substring(2 * i, 2), 16);
            return b;
        }

        private bool PassThroughNfcToI2c
        {
            get { return (session[0] & (PassThroughOn | DirNfcToI2c)) == (PassThroughOn | DirNfcToI2c); }
        }

        private static bool Readable(int block)
        {
            return block < EepromBlocks || (block >= SramFirst && block <= SramLast);
        }

        public Status Write(ushort address, byte[] buffer, int count)
        {
            pendingBlock = pendingRegister = -1;
            if (address != i2cAddress)
                return AddressNack;

            if (count == 1 && Readable(buffer[0]))
            {
                pendingBlock = buffer[0];
                return Ack;
            }
            if (count == 2 && buffer[0] == SessionGroup && buffer[1] <= 6)
            {
                pendingRegister = buffer[1];
                return Ack;
            }
            if (count == 4 && buffer[0] == SessionGroup && buffer[1] <= 6)
            {
                // NS_REG (6) holds status bits only: the write is acknowledged and changes nothing.
                if (buffer[1] < 6)
                    session[buffer[1]] = (byte)((session[buffer[1]] & ~buffer[2]) | (buffer[3] & buffer[2]));
                return Ack;
            }
            if (count == 17)
                return WriteBlock(buffer[0], buffer);
            return DataNack;
        }

        private Status WriteBlock(byte block, byte[] buffer)
        {
            if (block == 0)
            {
                // Bytes 1..9 (UID, internal) are read-only; byte 0 is the I2C address, shifted left.
                i2cAddress = (byte)(buffer[1] >> 1);
                Array.Copy(buffer, 11, eeprom, 10, 6);
            }
            else if (block < EepromBlocks)
            {
                Array.Copy(buffer, 1, eeprom, block * 16, 16);
            }
            else if (block >= SramFirst && block <= SramLast)
            {
                // In pass-through NFC->I2C the SRAM belongs to the RF side: I2C may only read it.
                if (PassThroughNfcToI2c)
                    return DataNack;
                Array.Copy(buffer, 1, sram, (block - SramFirst) * 16, 16);
                return Ack;
            }
            else
            {
                return DataNack;
            }
            eepromBusyPolls = 1;
            Save();
            return Ack;
        }

        public Status Read(ushort address, byte[] buffer, int count)
        {
            int block = pendingBlock, register = pendingRegister;
            pendingBlock = pendingRegister = -1;
            if (address != i2cAddress)
                return AddressNack;

            if (register >= 0 && count == 1)
            {
                buffer[0] = register < 6 ? session[register] : ReadNsReg();
                return Ack;
            }
            if (block < 0 || count != 16)
                return DataNack;

            if (block >= SramFirst)
            {
                Array.Copy(sram, (block - SramFirst) * 16, buffer, 0, 16);
                // Reading the last SRAM block hands the SRAM back to the RF side.
                if (block == SramLast)
                    nsFlags &= unchecked((byte)~(NsSramI2cReady | NsI2cLocked | NsRfField));
            }
            else
            {
                Array.Copy(eeprom, block * 16, buffer, 0, 16);
            }
            return Ack;
        }

        private byte ReadNsReg()
        {
            if (PassThroughNfcToI2c && (nsFlags & NsSramI2cReady) == 0)
                TakeRfWrite();

            byte ns = nsFlags;
            if (eepromBusyPolls > 0)
            {
                eepromBusyPolls--;
                ns |= NsEepromBusy;
            }
            return ns;
        }

        // An NFC reader's SRAM write: the mailbox file is taken whole (renamed away), its lines are
        // queued, and one line fills the SRAM.
        private void TakeRfWrite()
        {
            string mailbox = stateFile + ".rf";
            if (File.Exists(mailbox))
            {
                string taken = mailbox + ".taken";
                try
                {
                    File.Delete(taken);
                    File.Move(mailbox, taken);
                    foreach (string line in File.ReadAllLines(taken))
                    {
                        string hex = line.Replace(" ", "").Trim();
                        if (hex.Length > 0)
                            rfWrites.Enqueue(Hex(hex.Substring(0, Math.Min(hex.Length, 128))));
                    }
                    File.Delete(taken);
                }
                catch (IOException)
                {
                }
            }

            if (rfWrites.Count == 0)
                return;
            byte[] data = rfWrites.Dequeue();
            Array.Clear(sram, 0, sram.Length);
            Array.Copy(data, sram, data.Length);
            nsFlags |= NsSramI2cReady | NsI2cLocked | NsRfField;
        }
    }
}
