/*
 * Drives an NTAG I2C chip through an FT4222 I2C master: it reads and writes 16-byte memory blocks,
 * reads and masked-writes session registers, and exchanges a 64-byte TLV message through blocks
 * 0xF8 to 0xFB. Each block or register access sends address bytes with WriteEx, polls the
 * controller with I2CWait, and for reads follows with ReadEx and a second wait. Every FTDI call
 * stores its result in the shared status field, which PrintLastError reports. The constructor
 * resets the master and caches block 0 and the configuration block, so Valid and UID reflect the
 * chip as read at construction. Block writes return only after the chip reports its EEPROM write
 * finished.
 */
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;
using VeldaNix.LibCs.Windows.FTDI;
using VeldaNix.SmartReader.Config;
using System;
using System.Threading;

namespace VeldaNix.SmartReader.NtagFt422
{
    public class NTAG_I2C
    {
        /// <summary>
        /// Block address of the configuration registers; the session registers are reached instead
        /// by sending SESSION_REGISTERS_ADDR as the group byte before a register index.
        /// </summary>
        public const byte CONFIGURATION_REGISTERS_ADDR = 0x3A;
        public const byte SESSION_REGISTERS_ADDR = 0xFE;

        public const byte LAST_NDEF_BLOCK_ADDR = 0x01;
        public const byte SRAM_MIRROR_BLOCK_ADDR = 0x02;
        public const byte WDT_LS_ADDR = 0x03;
        public const byte WDT_MS_ADDR = 0x04;
        public const byte I2C_CLOCK_STR_ADDR = 0x05;
        public const byte REG_LOCK_ADDR = 0x06;

        // Bit 7 : 1 = NFCS_I2C_RST_ON
        // Bit 6 : 1 = PT_I2C_ON (pass-through mode)
        // Bit 5-4 : FD_OFF
        // Bit 3-2 : FD_ON
        // Bit 1 : SRAM_MIRROR_ON
        // Bit 0 : 1 = transfer direction NFC to I2C
        public const byte NC_REG_ADDR = 0x00;
        public const byte NC_REG_NFCS_I2C_RST_ON = 0x80;
        public const byte NC_REG_PASSTHROUGH_ON = 0x40;
        public const byte NC_REG_FD_OFF_MASK = 0x30;
        public const byte NC_REG_FD_OFF_FIELD_OFF = 0x00;
        public const byte NC_REG_FD_OFF_FIELD_OFF_OR_HALT = 0x10;
        public const byte NC_REG_FD_OFF_FIELD_OFF_OR_END_READ = 0x20;
        public const byte NC_REG_FD_OFF_FIELD_OFF_OR_PASSTHROUGH = 0x30;
        public const byte NC_REG_FD_ON_MASK = 0x0C;
        public const byte NC_REG_FD_ON_FIELD_ON = 0x00;
        public const byte NC_REG_FD_ON_START = 0x04;
        public const byte NC_REG_FD_ON_SELECT = 0x08;
        public const byte NC_REG_FD_ON_PASSTHROUGH = 0x0C;
        public const byte NC_REG_SRAM_MIRROR_ON = 0x02;
        public const byte NC_REG_TRANSFER_DIR_NFC_TO_I2C = 0x01;

        public const byte NS_REG_ADDR = 0x06;
        public const byte NS_REG_NDEF_DATA_READ = 0x80;
        public const byte NS_REG_I2C_LOCKED = 0x40;
        public const byte NS_REG_RF_LOCKED = 0x20;
        public const byte NS_REG_SRAM_I2C_READY = 0x10;
        public const byte NS_REG_SRAM_RF_READY = 0x08;
        public const byte NS_REG_EEPROM_WR_ERROR = 0x04;
        public const byte NS_REG_EEPROM_WR_BUSY = 0x02;
        public const byte NS_REG_FIELD_PRESENT = 0x01;

        /// <summary>
        /// Handle of an already opened FT4222 device; this class never opens or closes it.
        /// </summary>
        nint ftHandle;
        /// <summary>
        /// Result of the most recent FTDI call, overwritten by every bus operation, so it describes
        /// only the last one.
        /// </summary>
        FTDI_FT422.FT4222_STATUS status;

        /* Content of block 0 (serial number) */
        byte[] i2cBlock0;

        /* Content of the configuration block */
        byte[] i2cConfigBlock;

        /// <summary>
        /// Cached NS_REG byte, meaningful only while nsRegValid is true.
        /// </summary>
        byte nsRegValue;
        bool nsRegValid;

        /* Address of the chip in the I2C bus */
        UInt16 ntagAddr = 0x55;

        /* Constructor */
        public NTAG_I2C(nint ftHandle, UInt16 ntagAddr = 0x55)
        {
            // Both fields must be set before Reset and Read16, since every transfer addresses
            // ntagAddr on ftHandle.
            this.ftHandle = ftHandle;
            this.ntagAddr = ntagAddr;
            // If the reset fails, neither block is read and i2cBlock0 stays null, which makes
            // Valid false; a failed Read16 also leaves null.
            if (Reset())
            {
                // Read serial number & config
                i2cBlock0 = Read16(0x00);
                i2cConfigBlock = Read16(CONFIGURATION_REGISTERS_ADDR);
            }
        }

        public void PrintLastError()
        {
            Console.WriteLine("FTDI status={0}", status);
        }

        /// <summary>
        /// True only when block 0 was read at construction and its first byte is 0x04; it does not
        /// touch the bus again.
        /// </summary>
        public bool Valid
        {
            get
            {
                if (i2cBlock0 == null)
                    return false;

                if (i2cBlock0[0] != 0x04)
                    return false; // No NTAG I2C

                return true;
            }
        }

        /// <summary>
        /// Returns a new 7-byte array copied from the start of block 0, so callers cannot change
        /// the cache; null when Valid is false.
        /// </summary>
        public byte[] UID
        {
            get
            {
                if (!Valid)
                    return null;

                byte[] uid = new byte[7];
                Array.Copy(i2cBlock0, uid, 7);
                return uid;
            }
        }

        /* Operations on registers */

        byte NS_REG
        {
            // Re-reads the chip on every get; a failed read yields 0, which looks the same as a
            // register with all bits clear.
            get
            {
                Update_NS_REG();
                if (!nsRegValid)
                    return 0;
                return nsRegValue;
            }
        }

        /// <summary>
        /// Polls NS_REG up to 10 times, 5 ms apart, so it gives up after about 50 ms plus bus time.
        /// The error bit is checked before the busy bit, so a reported write error fails at once
        /// even if busy is also set.
        /// </summary>
        bool WaitEepromReady()
        {
            byte ns_reg = 0;
            for (int notReady = 0; notReady < 10; notReady++)
            {
                if (!ReadSessionRegister(NS_REG_ADDR, ref ns_reg))
                    return false;

                if ((ns_reg & NS_REG_EEPROM_WR_ERROR) != 0)
                {
                    Logger.Trace("NTAG I2C:EEPROM error");
                    return false;
                }

                if ((ns_reg & NS_REG_EEPROM_WR_BUSY) == 0)
                    return true;

                Thread.Sleep(5);
            }

            Logger.Trace("NTAG I2C:EEPROM timeout {0:X02}", ns_reg);
            return false;
        }

        /// <summary>
        /// Mask 0x40|0x30|0x08 = 0x78 with value 0 clears pass-through, both FD_OFF bits and bit 3
        /// of FD_ON; bit 2 of FD_ON and the other bits keep their current values.
        /// </summary>
        public bool ClearSession()
        {
            return WriteSessionRegister(NC_REG_ADDR, NC_REG_PASSTHROUGH_ON | NC_REG_FD_OFF_FIELD_OFF_OR_PASSTHROUGH | NC_REG_FD_ON_SELECT, 0x00);
        }

        /// <summary>
        /// Writes the whole configuration block to EEPROM. The NC byte is 0x80|0x40|0x01 = 0xC1,
        /// and bytes 7 to 15 of the block are written as zero.
        /// </summary>
        public bool WriteConfiguration()
        {
            byte[] block = new byte[16];
            block[NC_REG_ADDR] = (NC_REG_NFCS_I2C_RST_ON | NC_REG_PASSTHROUGH_ON | NC_REG_TRANSFER_DIR_NFC_TO_I2C);
            block[LAST_NDEF_BLOCK_ADDR] = 0x00;
            block[SRAM_MIRROR_BLOCK_ADDR] = 0xF0;
            block[WDT_LS_ADDR] = 0x48;
            block[WDT_MS_ADDR] = 0x08;
            block[I2C_CLOCK_STR_ADDR] = 0x01;
            block[REG_LOCK_ADDR] = 0x00;
            return Write16(CONFIGURATION_REGISTERS_ADDR, block);
        }

        /// <summary>
        /// Mask and value are both 0xC1, so reset-on, pass-through and the NFC-to-I2C direction are
        /// set while the other NC_REG bits are left unchanged.
        /// </summary>
        public bool EnablePassthroughNfcToI2c()
        {
            return WriteSessionRegister(NC_REG_ADDR, NC_REG_NFCS_I2C_RST_ON | NC_REG_PASSTHROUGH_ON | NC_REG_TRANSFER_DIR_NFC_TO_I2C, NC_REG_NFCS_I2C_RST_ON | NC_REG_PASSTHROUGH_ON | NC_REG_TRANSFER_DIR_NFC_TO_I2C);
        }

        public bool EnablePassthroughI2cToNfc()
        {
            // NFCS_I2C_RST_ON and PASSTHROUGH_ON are forced on and the direction bit is cleared
            // (I2C to NFC), so the I2C side may write the SRAM.
            return WriteSessionRegister(NC_REG_ADDR, NC_REG_NFCS_I2C_RST_ON | NC_REG_PASSTHROUGH_ON | NC_REG_TRANSFER_DIR_NFC_TO_I2C, NC_REG_NFCS_I2C_RST_ON | NC_REG_PASSTHROUGH_ON);
        }

        /// <summary>
        /// Keeps the value and its validity together; a failed read leaves nsRegValue as it was but
        /// marks it invalid.
        /// </summary>
        private void Update_NS_REG()
        {
            nsRegValid = ReadSessionRegister(NS_REG_ADDR, ref nsRegValue);
        }

        /* Basic I2C blocking wait */
        bool I2CWait()
        {
            // Polls at most 10 times, 100 ms apart, so a busy controller fails after about one
            // second.
            for (int tries = 0; tries < 10; tries++)
            {
                FTDI_FT422.I2C_MasterStatus ftdi_status = 0;
                status = FTDI_FT422.FT4222_I2CMaster_GetStatus(ftHandle, ref ftdi_status);

                if (status != FTDI_FT422.FT4222_STATUS.FT4222_OK)
                    return false;

                // Once the controller reports idle, the wait succeeds only if idle is the sole
                // flag set; idle together with any other flag counts as a failed transfer.
                if ((ftdi_status & FTDI_FT422.I2C_MasterStatus.CONTROLLER_IDLE) != 0)
                {
                    if (ftdi_status == FTDI_FT422.I2C_MasterStatus.CONTROLLER_IDLE)
                        return true;
                    return false;
                }

                Thread.Sleep(100);
            }
            return false;
        }

        bool Reset()
        {
            // Resets the FT4222 I2C master itself, not the tag, then waits for the controller to
            // go idle.
            status = FTDI_FT422.FT4222_I2CMaster_Reset(ftHandle);

            if (status != FTDI_FT422.FT4222_STATUS.FT4222_OK)
                return false;

            return I2CWait();
        }

        /// <summary>
        /// A register read is two transfers: first the group and register bytes are written, then
        /// one byte is read back, each with its own start and stop and an idle wait.
        /// </summary>
        bool ReadRegister(byte group, byte register, ref byte value)
        {
            UInt16 sizeTransferred = 0;

            byte[] txBuf = new byte[2];
            byte[] rxBuf = new byte[1];

            txBuf[0] = group;
            txBuf[1] = register;

            status = FTDI_FT422.FT4222_I2CMaster_WriteEx(ftHandle, ntagAddr, FTDI_FT422.StartStopFlag.START_AND_STOP, txBuf, 2, ref sizeTransferred);
            if (status == FTDI_FT422.FT4222_STATUS.FT4222_OK)
            {
                if (I2CWait())
                {
                    status = FTDI_FT422.FT4222_I2CMaster_ReadEx(ftHandle, ntagAddr, FTDI_FT422.StartStopFlag.START_AND_STOP, rxBuf, 1, ref sizeTransferred);
                    if (status == FTDI_FT422.FT4222_STATUS.FT4222_OK)
                    {
                        if (I2CWait())
                        {
                            value = rxBuf[0];
                            return true;
                        }
                    }
                }
            }

            Logger.Trace("NTAG I2C:Read register {0:X02}:{1:X02} error {2}", group, register, status);
            return false;
        }

        /// <summary>
        /// Returns -1 on failure so that every byte value from 0 to 255 stays a valid result.
        /// </summary>
        int ReadRegister(byte group, byte register)
        {
            byte value = 0;
            if (!ReadRegister(group, register, ref value))
                return -1;
            return value;
        }

        /// <summary>
        /// Public access to session registers; indexes 0 to 6 are the ones DumpSessionRegisters
        /// reads.
        /// </summary>
        public bool ReadSessionRegister(byte register, ref byte value)
        {
            return ReadRegister(SESSION_REGISTERS_ADDR, register, ref value);
        }

        public int ReadSessionRegister(byte register)
        {
            return ReadRegister(SESSION_REGISTERS_ADDR, register);
        }

        /// <summary>
        /// The chip receives group, register, mask and value in one 4-byte write; only bits set in
        /// mask take the new value. After success it pauses 50 ms before the next access.
        /// </summary>
        bool WriteRegister(byte group, byte register, byte mask, byte value)
        {
            UInt16 sizeTransferred = 0;

            byte[] txBuf = new byte[4];
            txBuf[0] = group;
            txBuf[1] = register;
            txBuf[2] = mask;
            txBuf[3] = value;

            status = FTDI_FT422.FT4222_I2CMaster_WriteEx(ftHandle, ntagAddr, FTDI_FT422.StartStopFlag.START_AND_STOP, txBuf, 4, ref sizeTransferred);
            if (status == FTDI_FT422.FT4222_STATUS.FT4222_OK)
            {
                if (I2CWait())
                {
                    Thread.Sleep(50);
                    return true;
                }
            }

            Logger.Trace("NTAG I2C:Write register {0:X02}:{1:X02} error {2}", group, register, status);
            return false;
        }

        bool WriteSessionRegister(byte register, byte mask, byte value)
        {
            return WriteRegister(SESSION_REGISTERS_ADDR, register, mask, value);
        }

        /* Reading/Writing blocks */

        public bool Read16(byte addr, ref byte[] data)
        {
            // The caller's array must hold at least 16 bytes; it is filled in place and never
            // replaced, despite being passed by ref.
            UInt16 sizeTransferred = 0;

            byte[] txBuf = new byte[1];
            txBuf[0] = addr;

            // Writing only the block address sets where the following 16-byte read starts.
            status = FTDI_FT422.FT4222_I2CMaster_WriteEx(ftHandle, ntagAddr, FTDI_FT422.StartStopFlag.START_AND_STOP, txBuf, 1, ref sizeTransferred);
            if (status == FTDI_FT422.FT4222_STATUS.FT4222_OK)
            {
                if (I2CWait())
                {
                    status = FTDI_FT422.FT4222_I2CMaster_ReadEx(ftHandle, ntagAddr, FTDI_FT422.StartStopFlag.START_AND_STOP, data, 16, ref sizeTransferred);
                    if (status == FTDI_FT422.FT4222_STATUS.FT4222_OK)
                    {
                        if (I2CWait())
                        {
                            return true;
                        }
                    }
                }
            }

            Logger.Trace("NTAG I2C:Read@{0:X02} error {1}", addr, status);
            return false;
        }

        /// <summary>
        /// Allocates the buffer itself and maps failure to null instead of a bool.
        /// </summary>
        public byte[] Read16(byte addr)
        {
            byte[] data = new byte[16];
            if (!Read16(addr, ref data))
                return null;
            return data;
        }

        public bool Write16(byte addr, byte[] data)
        {
            UInt16 sizeTransferred = 0;

            // One address byte plus 16 data bytes; data must hold at least 16 bytes. For block 0
            // the first data byte becomes ntagAddr shifted left, so 0x55 is written as 0xAA.
            byte[] txBuf = new byte[17];
            txBuf[0] = addr;
            for (int i = 0; i < 16; i++)
            {
                txBuf[i + 1] = data[i];
            }
            // Byte 0 of block 0 reads 0x04 but sets the chip's I2C address when written: keep ours.
            if (addr == 0x00)
                txBuf[1] = (byte)(ntagAddr << 1);

            status = FTDI_FT422.FT4222_I2CMaster_WriteEx(ftHandle, ntagAddr, FTDI_FT422.StartStopFlag.START_AND_STOP, txBuf, 17, ref sizeTransferred);
            if (status == FTDI_FT422.FT4222_STATUS.FT4222_OK)
            {
                if (I2CWait())
                {
                    // An EEPROM error or timeout returns false here without the error log below;
                    // it is traced inside WaitEepromReady instead.
                    if (!WaitEepromReady())
                    {
                        return false;
                    }
                    Thread.Sleep(50);
                    return true;
                }
            }

            Logger.Error("NTAG I2C:Write@{0:X02} error {1}", addr, status);
            return false;
        }

        /// <summary>
        /// Writes zeros to the block; for block 0 the first byte is still replaced by the shifted
        /// I2C address in Write16.
        /// </summary>
        public bool Erase16(byte addr)
        {
            byte[] data = new byte[16];
            return Write16(addr, data);
        }

        public void DumpMemoryContent()
        {
            // The counter is UInt16 so the loop can reach 256 and end; a byte counter would wrap
            // from 255 to 0. Blocks that fail to read are skipped without output.
            for (UInt16 addr = 0; addr < 256; addr++)
            {
                byte[] data = Read16((byte)addr);
                if (data != null)
                {
                    Console.Write("{0:X02}: ", addr);
                    for (int i = 0; i < data.Length; i++)
                        Console.Write("{0:X02}", data[i]);
                    Console.Write("   ");
                    for (int i = 0; i < data.Length; i++)
                        Console.Write("{0}", data[i] < 32 ? '.' : (char)data[i]);
                    Console.WriteLine();
                }
            }
        }

        /// <summary>
        /// Prints its own line for NS_REG, so DumpSessionRegisters shows this register on two
        /// lines.
        /// </summary>
        private void DumpNsReg(byte value)
        {
            string content = String.Format("NS_REG={0:X02}", value);
            if ((value & NS_REG_NDEF_DATA_READ) != 0)
            {
                content += " NDEF_DATA_READ";
            }
            if ((value & NS_REG_I2C_LOCKED) != 0)
            {
                content += " I2C_LOCKED";
            }
            if ((value & NS_REG_RF_LOCKED) != 0)
            {
                content += " RF_LOCKED";
            }
            if ((value & NS_REG_SRAM_I2C_READY) != 0)
            {
                content += " SRAM_I2C_READY";
            }
            if ((value & NS_REG_SRAM_RF_READY) != 0)
            {
                content += " SRAM_RF_READY";
            }
            if ((value & NS_REG_EEPROM_WR_ERROR) != 0)
            {
                content += " EEPROM_WR_ERROR";
            }
            if ((value & NS_REG_EEPROM_WR_BUSY) != 0)
            {
                content += " EEPROM_WR_BUSY";
            }
            if ((value & NS_REG_FIELD_PRESENT) != 0)
            {
                content += " FIELD_PRESENT";
            }
            Console.WriteLine(content);
        }

        public void DumpSessionRegisters()
        {
            // Covers session registers 0 to 6; only NC_REG and NS_REG are decoded, and the FD_OFF
            // and FD_ON fields are not decoded.
            for (byte register = 0; register < 7; register++)
            {
                int value = ReadSessionRegister(register);

                if (value >= 0)
                {
                    string content = "";

                    switch (register)
                    {
                        case NC_REG_ADDR:
                            if ((value & NC_REG_NFCS_I2C_RST_ON) != 0)
                            {
                                content += " NFCS_I2C_RST_ON";
                            }
                            if ((value & NC_REG_PASSTHROUGH_ON) != 0)
                            {
                                content += " PASSTHROUGH_ON";
                            }
                            if ((value & NC_REG_SRAM_MIRROR_ON) != 0)
                            {
                                content += " SRAM_MIRROR_ON";
                            }
                            if ((value & NC_REG_TRANSFER_DIR_NFC_TO_I2C) != 0)
                            {
                                content += " TRANSFER_DIR_NFC_TO_I2C";
                            }
                            break;

                    case NS_REG_ADDR:
                        DumpNsReg((byte)value);
                        break;
                    }
                    // For NS_REG, content stays empty here because DumpNsReg already printed the
                    // decoded flags.
                    Console.WriteLine("{0:X02}: {1:X02}{2}", register, value, content);
                }
            }
        }

        /// <summary>
        /// Concatenates blocks 0xF8 to 0xFB into 64 bytes, block i landing at offset 16*i, so 0xFA
        /// fills bytes 32 to 47. Any failed block read returns null.
        /// </summary>
        public TLV ReadResponse()
        {
            byte[] tlvBuf = new byte[64];

            for (int i = 0; i < 4; i++)
            {
                byte[] block = new byte[16];
                if (!Read16((byte)(0xF8 + i), ref block))
                {
                    Logger.Warning("Read@{0:X02} failed", 0xF8 + i);
                    return null;
                }
                Array.Copy(block, 0, tlvBuf, 16 * i, 16);
            }

            // A length byte of at most 62 keeps the value inside the buffer together with its 2
            // header bytes: 2 + 62 = 64.
            if ((tlvBuf[0] >= 0) && (tlvBuf[1] <= 62))
            {
                return TLV.Deserialize(tlvBuf);
            }

            return null;
        }

        /// <summary>
        /// Zeroes blocks 0xF8 to 0xFB one by one; each Write16 waits for the EEPROM and then 50 ms,
        /// so this takes at least 200 ms. It stops at the first failed write, leaving earlier
        /// blocks already zeroed.
        /// </summary>
        public bool ClearResponse()
        {
            for (int i = 0; i < 4; i++)
            {
                byte[] tlvBuf = new byte[16];
                if (!Write16((byte)(0xF8 + i), tlvBuf))
                {
                    Logger.Warning("Write@{0:X02} failed", 0xF8 + i);
                    return false;
                }
            }

            return true;
        }
    }
}
