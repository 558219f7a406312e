/*
 * Defines the interface shared by every kind of reader connection, plus a factory that picks the
 * subclass for a project's connection mode. Each subclass must supply Connect, Disconnect and the
 * three capability checks. Every other virtual operation defaults to failure or absence (false,
 * null, 0 or a channel named "none"), so a subclass overrides only what its reader supports.
 * Register1 operations take a byte address and Register2 operations a 16-bit address.
 */
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;
using VeldaNix.PCSC;
using VeldaNix.SmartReader;
using VeldaNix.SmartReader.Config;
using VeldaNix.SmartReader.NortaVexV2;
using System;

namespace MultiConf.Classes
{ 
    public abstract class Reader
    {
        // Base class for readers

        protected string readerPort;

        public abstract bool Connect();

        public abstract void Disconnect();

        public abstract bool HasRegister1();
        
        public abstract bool HasRegister2();

        public abstract bool HasSamAv();

        /// <summary>
        /// Default for readers without a PC/SC link: a channel object named "none" rather than
        /// null.
        /// </summary>
        public virtual VeldaNix.PCSC.SCardChannel GetSCardChannel()
        {
            return new VeldaNix.PCSC.SCardChannel("none");
        }

        public virtual UInt16 GetVersion()
        {
            return 0;
        }

        public Reader()
        {
        }

        public virtual bool WriteRegister1(byte register, byte[] value)
        {
            return false;
        }

        public virtual bool EraseRegister1(byte register)
        {
            return false;
        }

        /// <summary>
        /// The out value is null whenever the read fails, so callers must check the result before
        /// using it.
        /// </summary>
        public virtual bool ReadRegister1(byte register, out byte[] value)
        {
            value = null;
            return false;
        }
        public virtual bool WriteRegister2(UInt16 register, byte[] value)
        {
            return false;
        }

        public virtual bool EraseRegister2(UInt16 register)
        {
            return false;
        }

        public virtual bool ReadRegister2(UInt16 register, out byte[] value)
        {
            value = null;
            return false;
        }

        public virtual bool LoadKeySecureElement(byte entry, byte[] value)
        {
            return false;
        }

        public virtual bool ClearKeySecureElement(byte entry)
        {
            return false;
        }

        /// <summary>
        /// Each Supports check is paired with a reset method and both default to false; testing
        /// SupportsSoftReset or SupportsUsbReset first avoids calling a reset the reader lacks.
        /// </summary>
        public virtual bool SupportsSoftReset()
        {
            return false;
        }

        public virtual bool SoftReset()
        {
            return false;
        }

        public virtual bool SupportsUsbReset()
        {
            return false;
        }

        public virtual bool UsbReset()
        {
            return false;
        }

        /// <summary>
        /// By default a reader reports neither a lock nor a need for authentication, and
        /// AuthenticateUser fails for any input.
        /// </summary>
        public virtual bool IsLocked()
        {
            return false;
        }

        public virtual bool AuthenticationRequired()
        {
            return false;
        }

        public virtual bool AuthenticateUser(string PinOrPassword)
        {
            return false;
        }

        /// <summary>
        /// Maps each connection mode to its reader class and passes deviceName on unchanged. Any
        /// mode not listed gives null, so callers must check the result.
        /// </summary>
        public static Reader Create(ProjectFile.Mode mode, string deviceName)
        {
            if (mode == ProjectFile.Mode.PCSC)
            {
                return new ReaderPcsc(deviceName);
            }
            if (mode == ProjectFile.Mode.BluetoothLE)
            {
                return new ReaderBle(deviceName);
            } 
            
            if (mode == ProjectFile.Mode.RdrHID)
            {
                return new ReaderHid(deviceName);
            }

            if (mode == ProjectFile.Mode.RdrSerial)
            {
                return new ReaderIwm2Serial(deviceName);
            }

            if (mode == ProjectFile.Mode.RdrTelnet)
            {
                return new ReaderIwm2Telnet(deviceName);
            }

            if (mode == ProjectFile.Mode.OSDPSerial)
            {
                return new ReaderOsdpSerial(deviceName);
            }

            return null;
        }
    }
}
