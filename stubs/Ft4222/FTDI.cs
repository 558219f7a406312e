// Stand-in for the FTDI D2XX driver and LibFT4222 as the program sees them (namespace
// VeldaNix.LibCs.Windows.FTDI, only the members it calls). The FT4222H USB-to-I2C bridge can't be
// had here, so this emulates its interfaces with one NTAG I2C 1k chip (NtagI2cChip.cs) on the I2C
// bus of interface A. Settings (environment):
//   FT4222_STUB_INTERFACES  number of interfaces listed: 0, 1 or 2 (default 2: "FT4222 A", "FT4222 B")
//   FT4222_STUB_STATE       file keeping the chip's EEPROM between runs (default: <temp>/ft4222-ntagi2c.state)
//   <state file>.rf         RF mailbox: hex lines, each one 64-byte SRAM write of an NFC reader (see NtagI2cChip)
using System;
using System.Text;

namespace VeldaNix.LibCs.Windows.FTDI
{
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_INVALID_HANDLE = 1,
            FT_DEVICE_NOT_FOUND = 2,
            FT_DEVICE_NOT_OPENED = 3,
            FT_IO_ERROR = 4,
            FT_INSUFFICIENT_RESOURCES = 5,
            FT_INVALID_PARAMETER = 6,
        }

        public enum FT_DEVICE
        {
            FT_DEVICE_UNKNOWN = 3,
            FT_DEVICE_4222H_0 = 10,
        }

        public class FT_DEVICE_INFO_NODE
        {
            public uint Flags;
            public FT_DEVICE Type;
            public uint ID;
            public uint LocId;
            public string SerialNumber;
            public string Description;
            public IntPtr ftHandle;
        }
    }

    public static class FTDI_FT422
    {
        public enum FT4222_STATUS
        {
            FT4222_OK = 0,
            FT4222_INVALID_HANDLE = 1,
            FT4222_DEVICE_NOT_FOUND = 2,
            FT4222_DEVICE_NOT_OPENED = 3,
            FT4222_IO_ERROR = 4,
            FT4222_INVALID_PARAMETER = 6,
            FT4222_IS_NOT_I2C_MODE = 1004,
            FT4222_I2C_NOT_SUPPORTED_IN_THIS_MODE = 1012,
        }

        [Flags]
        public enum I2C_MasterStatus : byte
        {
            CONTROLLER_BUSY = 0x01,
            ERROR_CONDITION = 0x02,
            ADDRESS_NACK = 0x04,
            DATA_NACK = 0x08,
            ARBITRATION_LOST = 0x10,
            CONTROLLER_IDLE = 0x20,
            BUS_BUSY = 0x40,
        }

        public enum StartStopFlag
        {
            NONE = 0x80,
            START = 0x02,
            Repeated_START = 0x03,
            STOP = 0x04,
            START_AND_STOP = 0x06,
        }

        private const uint FtOpenByLocation = 4;
        private static readonly uint[] locations = { 0x1011, 0x1012 };
        private static readonly string[] names = { "FT4222 A", "FT4222 B" };

        private class Port
        {
            public int Index;
            public bool I2cMaster;
            public I2C_MasterStatus Status = I2C_MasterStatus.CONTROLLER_IDLE;
        }

        private static Port[] ports = new Port[2];
        private static NtagI2cChip chip;

        private static int InterfaceCount
        {
            get
            {
                int n;
                if (!int.TryParse(Environment.GetEnvironmentVariable("FT4222_STUB_INTERFACES"), out n))
                    n = 2;
                return Math.Max(0, Math.Min(2, n));
            }
        }

        private static Port PortOf(IntPtr handle)
        {
            long h = handle.ToInt64();
            if (h < 1 || h > 2)
                return null;
            return ports[h - 1];
        }

        private static void Ascii(string text, byte[] buffer)
        {
            if (buffer == null)
                return;
            Array.Clear(buffer, 0, buffer.Length);
            byte[] b = Encoding.ASCII.GetBytes(text);
            Array.Copy(b, buffer, Math.Min(b.Length, buffer.Length - 1));
        }

        /// <summary>
        /// Unlike D2XX, which counts the FTDI devices attached over USB, this stub reports the
        /// count set by FT4222_STUB_INTERFACES, kept to 0..2, and enumerates nothing.
        /// </summary>
        public static FTDI.FT_STATUS FT_CreateDeviceInfoList(ref uint numDevices)
        {
            numDevices = (uint)InterfaceCount;
            return FTDI.FT_STATUS.FT_OK;
        }

        /// <summary>
        /// The fields come from fixed tables and constants for each index rather than from a
        /// device, so both interfaces report the same flags, type and ID.
        /// </summary>
        public static FTDI.FT_STATUS FT_GetDeviceInfoDetail(uint index, ref uint flags, ref FTDI.FT_DEVICE type, ref uint id, ref uint locId, byte[] serialNumber, byte[] description, ref IntPtr ftHandle)
        {
            if (index >= InterfaceCount)
                return FTDI.FT_STATUS.FT_DEVICE_NOT_FOUND;
            flags = 0x02; // high speed
            type = FTDI.FT_DEVICE.FT_DEVICE_4222H_0;
            id = 0x0403601C;
            locId = locations[index];
            Ascii("VN4222" + (char)('A' + index), serialNumber);
            Ascii(names[index], description);
            ftHandle = ports[index] != null ? new IntPtr(index + 1) : IntPtr.Zero;
            return FTDI.FT_STATUS.FT_OK;
        }

        /// <summary>
        /// D2XX also opens by serial number or description, but this stub accepts only
        /// open-by-location and returns FT_INVALID_PARAMETER for any other flag.
        /// </summary>
        public static FTDI.FT_STATUS FT_OpenEx(uint location, uint flags, ref IntPtr ftHandle)
        {
            if (flags != FtOpenByLocation)
                return FTDI.FT_STATUS.FT_INVALID_PARAMETER;
            for (int i = 0; i < InterfaceCount; i++)
            {
                if (locations[i] != location)
                    continue;
                ports[i] = new Port { Index = i };
                // Opening the bridge powers the tag up: the chip loads its EEPROM and session registers.
                if (i == 0)
                    chip = NtagI2cChip.PowerOn();
                ftHandle = new IntPtr(i + 1);
                return FTDI.FT_STATUS.FT_OK;
            }
            return FTDI.FT_STATUS.FT_DEVICE_NOT_FOUND;
        }

        public static FT4222_STATUS FT4222_I2CMaster_Init(IntPtr ftHandle, uint kbps)
        {
            Port p = PortOf(ftHandle);
            if (p == null)
                return FT4222_STATUS.FT4222_INVALID_HANDLE;
            // In chip mode 0 only interface A has the I2C master; B is the GPIO interface.
            if (p.Index != 0)
                return FT4222_STATUS.FT4222_I2C_NOT_SUPPORTED_IN_THIS_MODE;
            if (kbps < 60 || kbps > 3400)
                return FT4222_STATUS.FT4222_INVALID_PARAMETER;
            p.I2cMaster = true;
            return FT4222_STATUS.FT4222_OK;
        }

        private static Port Master(IntPtr ftHandle, out FT4222_STATUS status)
        {
            Port p = PortOf(ftHandle);
            status = p == null ? FT4222_STATUS.FT4222_INVALID_HANDLE
                : !p.I2cMaster ? FT4222_STATUS.FT4222_IS_NOT_I2C_MODE : FT4222_STATUS.FT4222_OK;
            return status == FT4222_STATUS.FT4222_OK ? p : null;
        }

        public static FT4222_STATUS FT4222_I2CMaster_Reset(IntPtr ftHandle)
        {
            FT4222_STATUS status;
            Port p = Master(ftHandle, out status);
            if (p != null)
                p.Status = I2C_MasterStatus.CONTROLLER_IDLE;
            return status;
        }

        public static FT4222_STATUS FT4222_I2CMaster_GetStatus(IntPtr ftHandle, ref I2C_MasterStatus controllerStatus)
        {
            FT4222_STATUS status;
            Port p = Master(ftHandle, out status);
            if (p != null)
                controllerStatus = p.Status;
            return status;
        }

        /// <summary>
        /// The flag is ignored here, while LibFT4222 uses it to choose the START, repeated START
        /// and STOP conditions around the transfer; in this stub each call is one whole transaction
        /// with the chip.
        /// </summary>
        public static FT4222_STATUS FT4222_I2CMaster_WriteEx(IntPtr ftHandle, ushort deviceAddress, StartStopFlag flag, byte[] buffer, ushort bytesToWrite, ref ushort sizeTransferred)
        {
            FT4222_STATUS status;
            Port p = Master(ftHandle, out status);
            if (p == null)
                return status;
            if (buffer == null || bytesToWrite > buffer.Length)
                return FT4222_STATUS.FT4222_INVALID_PARAMETER;
            p.Status = chip.Write(deviceAddress, buffer, bytesToWrite);
            sizeTransferred = p.Status == I2C_MasterStatus.CONTROLLER_IDLE ? bytesToWrite : (ushort)0;
            return FT4222_STATUS.FT4222_OK;
        }

        /// <summary>
        /// As in WriteEx, the flag is ignored.
        /// </summary>
        public static FT4222_STATUS FT4222_I2CMaster_ReadEx(IntPtr ftHandle, ushort deviceAddress, StartStopFlag flag, byte[] buffer, ushort bytesToRead, ref ushort sizeTransferred)
        {
            FT4222_STATUS status;
            Port p = Master(ftHandle, out status);
            if (p == null)
                return status;
            if (buffer == null || bytesToRead > buffer.Length)
                return FT4222_STATUS.FT4222_INVALID_PARAMETER;
            p.Status = chip.Read(deviceAddress, buffer, bytesToRead);
            sizeTransferred = p.Status == I2C_MasterStatus.CONTROLLER_IDLE ? bytesToRead : (ushort)0;
            return FT4222_STATUS.FT4222_OK;
        }
    }
}
