/*
 * Wraps an RFIDScanner channel as a Reader: Connect builds and handshakes a fresh channel, and the
 * register, reset, lock and PIN methods pass straight through to it. Those pass-through calls use
 * the channel without a null check, so they need a successful Connect first.
 */
using VeldaNix.LibCs;
using VeldaNix.RFIDScanner;
using System;

namespace MultiConf.Classes
{
    public class ReaderHid : Reader
    {
        private RFIDScanner readerChannel;

        public ReaderHid(string port)
        {
            readerPort = port;
        }

        public override bool SupportsSoftReset()
        {
            return true;
        }

        public override bool SoftReset()
        {
            return readerChannel.Reset();
        }

        public override void Disconnect()
        {
            if (readerChannel != null)
            {
                // Only drops the reference; nothing is sent to the device.
                readerChannel = null;
            }
        }

        public override bool Connect()
        {
            readerChannel = new RFIDScanner();

            // Any failure drops the half-built channel, leaving the object as if it had never
            // connected.
            if (!readerChannel.Connect(0))
            {
                readerChannel = null;
                return false;
            }

            if (!readerChannel.Handshaking())
            {
                readerChannel = null;
                return false;
            }

            return true;
        }

        public override bool IsLocked()
        {
            return readerChannel.IsLocked();
        }

        public override bool AuthenticationRequired()
        {
            return readerChannel.IsPinCodeRequired();
        }

        public override bool AuthenticateUser(string PinOrPassword)
        {
            bool results = false;

            // A PIN is tried only when the reader is unlocked and asks for one; otherwise the
            // method returns false.
            if (!IsLocked() && AuthenticationRequired())
            {
                byte[] pin = BinConvert.HexToBytes(PinOrPassword);
                // The hex string must yield exactly two bytes, read big-endian: bytes 0x12 and
                // 0x34 give 0x1234, which is 4660.
                if (pin != null && pin.Length == 2)
                {
                    Int64 pinCode = pin[0] * 256 + pin[1];
                    results = readerChannel.VerifyPinCode((ushort)pinCode);
                }
            }

            return results;
        }

        public bool ReaderOff()
        {
            return readerChannel.ReaderOff();
        }

        public bool ReaderOn()
        {
            return readerChannel.ReaderOn();
        }

        public override bool HasRegister1()
        {
            return true;
        }

        public override bool HasRegister2()
        {
            return false;
        }

        public override bool HasSamAv()
        {
            return false;
        }

        public override bool WriteRegister1(byte register, byte[] value)
        {
            return readerChannel.WriteRegister(register, value);
        }

        public override bool EraseRegister1(byte register)
        {
            return readerChannel.EraseRegister(register);
        }

        public override bool ReadRegister1(byte register, out byte[] value)
        {
            return readerChannel.ReadRegister(register, out value);
        }
    }
}
