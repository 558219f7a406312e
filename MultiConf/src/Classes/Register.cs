/*
 * Models the configuration registers the program edits and turns the user's choices into TLV
 * entries. A Register holds an address, a default value, an optional user value, size bounds and a
 * write state that decides what will be sent; bitmap helpers read and write a field inside its
 * bytes. Registers keeps them in address order, creates them on first access and forwards every
 * register change to one watcher without arguments. ToTLVs then emits a TLV for each register in
 * an address band whose state asks for a write or an erase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VeldaNix.LibCs;
using VeldaNix.LibCs.Windows;
using VeldaNix.SmartReader.Config;

namespace MultiConf.Classes
{
	/// <summary>
	/// Once Protect is set, no method changes the write state again: DontCare and DoKeep return
	/// silently, and the erase and write methods throw InvalidOperationException.
	/// </summary>
	public class Register
    {
        /** The watcher is a method that is called whenever this register is modified by the user.
         */
        public delegate void RegisterWatcher(Register register);
        /// <summary>
        /// Called after each state or value change, including HasBeenSaved; Registers passes its
        /// own forwarding callback here.
        /// </summary>
        private RegisterWatcher watcher = null;

        /// <summary>
        /// ToTLVs maps the states: EraseDefault emits a TLV with no value, WriteDefault the default
        /// value and WriteValue the user value, while DontCare, Keep and Protect emit nothing.
        /// </summary>
        public enum RegisterWriteState
        {
            DontCare,
            Protect,
            Keep,
            EraseDefault,
            WriteDefault,
            WriteValue
        };

        public RegisterWriteState WriteState { get; private set; }
        /// <summary>
        /// Set by the Do methods when called with Updating true and the state or value really
        /// changes; after construction only HasBeenSaved clears it.
        /// </summary>
        public bool Updated { get; private set; }

        /// <summary>
        /// The top bit flags a secure-element register (IsSecureElement); the low 31 bits are the
        /// number shown by AddressString.
        /// </summary>
        public uint Address { get; private set; }

        /// <summary>
        /// Set for good by DoWriteDefault; afterwards every DoEraseToDefault writes the default
        /// instead of erasing.
        /// </summary>
        private bool defaultPreferWrite = false;
        private byte[] DefaultValue;
        private byte[] UserValue;

        public string AddressString
        {
            get
            {
                string fmt;
                // Width follows the number once the flag bit is removed: 0x1A gives "1A", 0x1A3
                // gives "01A3", 0x12345 gives "00012345", and 0x80000005 gives "05".
                uint address = (Address & 0x7FFFFFFF);

                if (address < 0x100) { fmt = "{0:X02}"; }
                else if (address < 0x10000) { fmt = "{0:X04}"; }
                else { fmt = "{0:X08}"; }

                return String.Format(fmt, address);
            }
        }

        public bool IsSecureElement
        {
            get
            {
                return (Address & 0x80000000) != 0;
            }
        }

        /** User object, can be set and read by application
         */
        public object Tag;

        /***********************************************************************
         * Constructors
         */

        public Register(UInt32 Address, RegisterWatcher watcher)
		{
            this.Address = Address;
            this.watcher = watcher;
			Updated = false;
            WriteState = RegisterWriteState.DontCare;
		}

        private void OnChange()
        {
            if (watcher != null)
            {
                watcher(this);
            }
        }

        public void HasBeenSaved()
        {
            Updated = false;
            OnChange();
        }

        public byte[] Default
        {
            get { return DefaultValue; }
        }

        public byte[] Value
        {
            get
            {
                // The user value counts only in WriteValue state. In every other state, Keep and
                // EraseDefault included, the default is returned, and it is also the base that the
                // bitmap writers modify.
                if (WriteState == RegisterWriteState.WriteValue)
                {
                    return UserValue;
                }
                else
                {
                    return DefaultValue;
                }
            }
        }

        /// <summary>
        /// DontCare never sets Updated, so putting a register back to don't-care does not by itself
        /// mark the collection as changed.
        /// </summary>
        public void DontCare()
        {
            if (WriteState == RegisterWriteState.Protect)
            {
                return;
            }
            
            Logger.Trace(String.Format("Register {0}:Don't care", AddressString));
            WriteState = RegisterWriteState.DontCare;
            OnChange();
        }

        /// <summary>
        /// Stores the array reference and leaves WriteState and Updated unchanged.
        /// </summary>
        public void SetDefaultValue(byte[] Value)
        {
            Logger.Trace(String.Format("Register {0}:Default value={1}", AddressString, BinConvert.ToHex(Value)));

            DefaultValue = Value;
            OnChange();
        }

        public void Protect()
        {
            Logger.Trace(String.Format("Register {0}:Protection", AddressString));
            WriteState = RegisterWriteState.Protect;
            OnChange();
        }

        /// <summary>
        /// With Updating false the state changes without the register being marked as changed.
        /// </summary>
        public void DoKeep(bool Updating = true)
        {
            if (WriteState == RegisterWriteState.Protect)
            {
                return;    
            }
            if (Updating && (WriteState != RegisterWriteState.Keep))
            {
                Updated = true;
            }
            Logger.Trace(String.Format("Register {0}:Keep", AddressString));
            WriteState = RegisterWriteState.Keep;
            OnChange();
        }

        public void DoEraseToDefault(bool Updating = true)
        {
            if (WriteState == RegisterWriteState.Protect)
            {
                throw new InvalidOperationException("Trying to erase a protected register");
            }

            // After DoWriteDefault has run, an erase request becomes a write of the default with
            // the same Updating flag.
            if (defaultPreferWrite)
            {
                DoWriteDefault(Updating);
                return;
            }

            if (Updating && (WriteState != RegisterWriteState.EraseDefault))
            {
                Updated = true;
            }

            Logger.Trace(String.Format("Register {0}:Erase to default", AddressString));
            WriteState = RegisterWriteState.EraseDefault;
            OnChange();
        }
            
        public void DoWriteDefault(bool Updating = true)
        {
            if (WriteState == RegisterWriteState.Protect)
            {
                throw new InvalidOperationException("Trying to write a protected register");
            }
            if (Updating && (WriteState != RegisterWriteState.WriteDefault))
            {
                Updated = true;
            }
            Logger.Trace(String.Format("Register {0}:Write default", AddressString));
            WriteState = RegisterWriteState.WriteDefault;
            defaultPreferWrite = true;
            OnChange();
        }

        public void DoWriteValue(byte[] Value, bool Updating = true)
        {
            if (WriteState == RegisterWriteState.Protect)
            {
                throw new InvalidOperationException("Trying to write a protected register");
            }
            // Updated is set when the state changes or the new bytes differ from the previous user
            // value; rewriting identical bytes in WriteValue state leaves it as it was. The array
            // is stored by reference.
            if (Updating)
            {
                if ((WriteState != RegisterWriteState.WriteValue) || !BinUtils.Equals(Value, UserValue))
                {
                    Updated = true;
                }
            }
            Logger.Trace(String.Format("Register {0}:Write user value={1}", AddressString, BinConvert.ToHex(Value)));
            this.UserValue = Value;
            WriteState = RegisterWriteState.WriteValue;
            OnChange();
        }

        public void SetSize(int Size)
        {
            Logger.Trace(String.Format("Register {0}:Size set to={1}", AddressString, Size));
            MinSize = Size;
            MaxSize = Size;
        }

        public void SetSize(int MinSize, int MaxSize)
        {
            Logger.Trace(String.Format("Register {0}:Size must be between {1} and {2}", AddressString, MinSize, MaxSize));
            this.MinSize = MinSize;
            this.MaxSize = MaxSize;
        }

        /// <summary>
        /// -1 means the size is a range rather than fixed: SetSize(4) gives 4, while SetSize(1, 4)
        /// gives -1.
        /// </summary>
        public int Size
        {
            get
            {
                if (MaxSize != MinSize)
                    return -1;
                else
                    return MaxSize;
            }
        }

        public int MinSize { get; private set; }
        public int MaxSize { get; private set; }

        /// <summary>
        /// Writes the field marked by bitmap with bytes from value and keeps the other bits of the
        /// current content, default or user value. A null or empty bitmap replaces the whole
        /// register with the resized value. The result goes through DoWriteValue, so a protected
        /// register throws.
        /// </summary>
        public void DoWriteValueMask(byte[] bitmap, byte[] value)
        {
            // Adjust size of value
            if (MaxSize < MinSize)
            {
                MaxSize = MinSize;
            }
            // The new value is first brought within MinSize..MaxSize, and the current content is
            // then brought to at least that length, so both arrays line up for the bit
            // replacement.
            value = BinUtils.EnsureSize(value, MinSize, MaxSize);

            // Adjust size of current value
            byte[] current = this.Value;
            current = BinUtils.EnsureSize(current, value.Length, MaxSize);
            Logger.Debug("Previous register content={0}", BinConvert.ToHex(current));

            if ((bitmap != null) && (bitmap.Length > 0))
            {
                // Determine the length of the loop range
                int bitLength = 8 * value.Length;

                // Determine the bit position
                int bitPos = 0;

                // For bitmap 0x03F8 the run of ones covers bits 3 to 9, seven bits, and only those
                // bits of current are taken from value.
                bitLength = BinUtils.CountConsecutiveOnes(bitmap);
                bitPos = BinUtils.GetOnePositionRight(bitmap);

                // Replace the bits in the range [bitPos .. bitPos + bitLength - 1] by the relevant bits of parameter "val"
                current = BinUtils.ReplaceFromRight(current, value, bitPos, bitLength);
                Logger.Debug("Update register content={0}", BinConvert.ToHex(current));

            }
            else
            {
                // No bitmap : we can simply use the input value !
                current = value;
                Logger.Debug("Set register content={0}", BinConvert.ToHex(current));
            }

            // Write updated register
            DoWriteValue(current);
        }

        /// <summary>
        /// Writes an integer into the field marked by bitmap. MinSize is raised to at least 1 and
        /// MaxSize to at least MinSize, which changes the register's size bounds. Unlike the byte
        /// overload, only a null bitmap means no field: the field is then all MinSize bytes from
        /// bit 0, so with MinSize 2 the low 16 bits of value are written.
        /// </summary>
        public void DoWriteValueMask(byte[] bitmap, uint value)
        {
            // Arg is supposedly an UInt32 == 4 bytes, however it's better to use a local variable to avoid modifying the original
            byte[] localArg = BinUtils.UInt32ToBytes(value);
            byte[] current = this.Value;

            // Determine the length of the loop range
            if (MinSize == 0) { MinSize = 1; }
            if (MaxSize < MinSize) { MaxSize = MinSize; }

            int sizeByte = MinSize;
            int bitLength = 8 * sizeByte;
            int bitPos = 0;

            // Ajust current register content length
            current = BinUtils.EnsureSize(this.Value, MinSize, MaxSize);

            if (bitmap != null)
            {
                bitLength = BinUtils.CountConsecutiveOnes(bitmap);
                bitPos = BinUtils.GetOnePositionRight(bitmap);
            }

            // Replace the bits in the range [bitPos .. bitPos + bitLength - 1] by the relevant bits of parameter "val"
            current = BinUtils.ReplaceFromRight(current, localArg, bitPos, bitLength);

            //Write modified register
            DoWriteValue(current);
        }

        /// <summary>
        /// Sets or clears one bit of the field marked by bitmap, or of all MinSize bytes when
        /// bitmap is null, and writes the result through DoWriteValue. Like the uint overload of
        /// DoWriteValueMask, it raises MinSize and MaxSize when they are too small.
        /// </summary>
        public void DoWriteValueBit(byte[] bitmap, int offset, bool value)
        {
            byte[] current = this.Value;

            // Determine the length of the loop range
            if (this.MinSize == 0) { this.MinSize = 1; }
            if (this.MaxSize < this.MinSize) { this.MaxSize = this.MinSize; }
            int sizeByte = this.MinSize;
            int bitLength = 8 * sizeByte;
            int bitPos = 0;

            // Ajust current register content length
            current = BinUtils.EnsureSize(this.Value, this.MinSize, this.MaxSize);

            string defaultHex = BinConvert.ToHex(DefaultValue);
            string currentHex = BinConvert.ToHex(this.Value);
            Logger.Trace("SetBit() : Register : 0x" + AddressString + ", Default value : " + defaultHex + ", Current value: " + currentHex + ", bitmap=" + BinConvert.ToHex(bitmap));

            if (bitmap != null)
            {
                bitLength = BinUtils.CountConsecutiveOnes(bitmap);

                // check if offset is not larger than the max value set in the mask
                if (offset >= bitLength)
                {
                    // An offset outside the field ends the program here; with a null bitmap no
                    // such check is made.
                    WinUtils.FatalError(String.Format(T._("Offset {0} is not valid against bitmap {1}"), offset, BinConvert.ToHex(bitmap)), "Internal error");
                }
                bitPos = BinUtils.GetOnePositionRight(bitmap);
            }
                        
            // Offset counts from the field's top bit: for an 8-bit field starting at bit 0, offset
            // 0 gives bit 7 and offset 7 gives bit 0; with no bitmap and MinSize 2, offset 0 gives
            // bit 15.
            bitPos += (bitLength - offset - 1);
            Logger.Trace("SetBit() : bitLength=" + bitLength + ", bitPosition : " + bitPos);
            
            byte[] val = new byte[1];
            if (value)
            {
                val[0] = 0x01;
            }
            else
            {
                val[0] = 0x00;
            }

            // Replace the bit with the value (1 if true, 0 if false)
            current = BinUtils.ReplaceFromRight(current, val, bitPos, 1);

            Logger.Trace("SetBit() : v=" + BinConvert.ToHex(current));

            //Write modified register
            DoWriteValue(current);
        }

        /// <summary>
        /// Reads the field marked by bitmap, or the whole sized value when bitmap is null, as a
        /// big-endian number: bytes {0x01, 0x02} give 0x0102, which is 258. A missing or empty
        /// value gives 0, and more than four bytes end the program through FatalError.
        /// </summary>
        public uint GetUInt32(byte[] bitmap)
        {
             Logger.Trace("Reading UInt32 value with bitmap={0}, register value={1}", BinConvert.ToHex(bitmap), BinConvert.ToHex(this.Value));
  
            byte[] value = GetNormalizedValue(bitmap);


            if (value == null || value.Length == 0)
            {
                return 0;
            }

            Logger.Trace("t={0}", BinConvert.ToHex(value));
            if (value.Length > 4)
            {
                WinUtils.FatalError(T._("Bitmap size is > 4"), "Internal error");
            }

            uint result = 0;
            for (int idx = 0; idx < value.Length; idx++)
            {
                result <<= 8;
                result |= value[idx];
            }
            return result;
        }

        public string GetAsIpString(byte[] bitmap)
        {
            byte[] value = GetNormalizedValue(bitmap);
            string[] values = new string[4];
            if (value != null && value.Length == 4)
            {
                for(int i = 0 ; i < 4 ; i++)
                {
                    values[i] = value[i].ToString();
                }
                return string.Join(".", values);
            }
            else
            {
                return "";
            }
        }

        public String GetString(byte[] bitmap)
        {
            byte[] value = GetNormalizedValue(bitmap);
            if (value != null)
            {
                // Encoding.Default depends on the runtime and system settings, so the same bytes
                // can decode differently on another machine.
                return Encoding.Default.GetString(value);
            }
            else
            {
                return "";
            }
        }
        public bool GetBit(byte[] bitmap, int offset)
        {
            byte[] value = GetNormalizedValue(bitmap);

            if (value == null)
            {
                return false;
            }

            // The field is right-aligned in value, and offset counts from its top bit (as in
            // DoWriteValueBit)
            if (bitmap != null)
                offset += 8 * value.Length - BinUtils.CountConsecutiveOnes(bitmap);
            return BinUtils.GetBitAt(value, offset);
        }
        /// <summary>
        /// True when any byte of the field is non-zero, so a multi-bit field reads as set if any of
        /// its bits is set.
        /// </summary>
        public bool GetBit(byte[] bitmap)
        {
            byte[] value = GetNormalizedValue(bitmap);
            if (value == null)
            {
                return false;
            }
            foreach (byte v in value)
            {
                if (v > 0) { 
                    return true; 
                }
            }
            return false;
        }

        public byte[] GetValue(byte[] bitmap)
        {
            return GetNormalizedValue(bitmap);
        }

        /// <summary>
        /// All getters use this. Without a bitmap the whole value is resized to the size bounds;
        /// with one, the other bits are masked off and the field is shifted down to start at bit 0,
        /// so the example below ends as 0x7F.
        /// </summary>
        private byte[] GetNormalizedValue(byte[] bitmap)
        {
            byte[] value = this.Value;

            if (bitmap == null)
            {
                return BinUtils.EnsureSize(value, this.MinSize, this.MaxSize);
            }
            
            value = BinUtils.AND(value, bitmap, true);

            // The resulting byte array isnt well formed eg. if the value is 0x6fff and the bitmap 0x03f8, the result of the
            // AND operation is 0x03f8. We need only the relevant bits rescaled in the range [0 - (NUMBER_OF_CONSECUTIVE_ONES ^ 2)]
            int bitLength = BinUtils.CountConsecutiveOnes(bitmap);
            int bitPos = BinUtils.GetOnePositionRight(bitmap);

            // Extract the bits in the range [bitPos .. bitPos + bitLength - 1]
            value = BinUtils.ExtractBitsRight(value, bitPos, bitLength);
            return value;
        }
        
        public void DoWriteValueSetBit(byte[] bitmap, int offset)
        {
            DoWriteValueBit(bitmap, offset, true);
        }

        public void DoWriteValueClearBit(byte[] bitmap, int offset)
        {
            DoWriteValueBit(bitmap, offset, false);
        }
    }

    /// <summary>
    /// Enumerating yields KeyValuePair&lt;uint, Register&gt; items from the sorted dictionary, in
    /// ascending address order, not Register objects.
    /// </summary>
    public class Registers : IEnumerable
    {
        public delegate void RegistersWatcher();
        /// <summary>
        /// One delegate shared by every register this collection creates; it turns a change of any
        /// register into a call of the collection's watcher.
        /// </summary>
        private Register.RegisterWatcher OnRegisterChangeCallback;
        private RegistersWatcher watcher;

        public bool Writable { get; private set; }

        public void SetWritable(bool yesno)
        {
            this.Writable = yesno;
        }

        private void OnRegisterChange(Register register)
        {
            if (watcher != null)
            {
                watcher();
            }
        }

        public Registers(RegistersWatcher watcher)
        {
            this.watcher = watcher;
            OnRegisterChangeCallback = OnRegisterChange;
        }

        SortedDictionary<uint, Register> registers = new SortedDictionary<uint, Register>();

        /// <summary>
        /// Replaces the sixteen registers of a template block with fresh DontCare registers,
        /// dropping their values and Updated flags: template 2 covers addresses 0x20 to 0x2F. The
        /// byte cast wraps, so template 16 lands on 0x00 to 0x0F.
        /// </summary>
        public void ReinitTemplateRegisters(byte template)
        {
            Logger.Trace("ReinitTemplateRegisters " + template);
            for (byte i = 0; i <= 0xF; i++)
            {
                byte addr = (byte)(template * 16 + i);
                this.registers[addr] = new Register(addr, OnRegisterChangeCallback);
            }   
        }

        /// <summary>
        /// True when any register has unsaved changes; an empty collection gives false.
        /// </summary>
        public bool Updated
        {
            get
            {
                foreach (KeyValuePair<uint, Register> kvp in registers)
                {
                    if (kvp.Value.Updated)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Reading an unknown address creates and stores a new DontCare register, so lookups grow
        /// the collection. Setting only replaces an existing entry and ignores an unknown address.
        /// </summary>
        public Register this[uint Address]
        {
            get
            {
                if (!registers.ContainsKey(Address))
                {
                    registers[Address] = new Register(Address, OnRegisterChangeCallback);
                }
                return registers[Address];
            }
            set
            {
                if (registers.ContainsKey(Address))
                {
                    registers[Address] = value;
                }
            }
        }
        public void Remove(uint Address)
        {
            if (registers.ContainsKey(Address))
            {
                registers.Remove(Address);
            }    
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return registers.GetEnumerator();
        }

        /// <summary>
        /// Both bounds are inclusive, and registers are visited in ascending address order.
        /// </summary>
        public List<ConfigData.TLV> ToTLVs(UInt32 AddressMin, UInt32 AddressMax)
        {
            List<ConfigData.TLV> tlvs = new List<ConfigData.TLV>();

            foreach (KeyValuePair<uint, Register> kvp in registers)
            {
                if ((kvp.Key < AddressMin) || (kvp.Key > AddressMax))
                {
                    // this register is not in OUR band
                    continue;
                }
                Byte[] val = null;

                switch (kvp.Value.WriteState)
                {
                    case Register.RegisterWriteState.EraseDefault:
                        // Implicit contructor, to erase
                        // The constructor ConfigData.TLV(byte type, byte[] value) is called
                        // By specifying null as parameter of value
                        val = null;
                        break;

                    case Register.RegisterWriteState.WriteDefault:
                        val = kvp.Value.Default;
                        break;

                    case Register.RegisterWriteState.WriteValue:
                        val = kvp.Value.Value;
                        break;

                    default:
                        // Register.RegisterWriteState.DontCare:
                        // Register.RegisterWriteState.Keep:
                        // Register.RegisterWriteState.Protect
                        continue;
                }

                // The TLV type is the low byte of the address: 0x0123 gives 0x23 and the
                // secure-element address 0x80000005 gives 0x05, so a band wider than 256 addresses
                // produces repeated types.
                tlvs.Add(new ConfigData.TLV((byte)(kvp.Key % 256), val));
            }

            return tlvs;
        }

    }
}
