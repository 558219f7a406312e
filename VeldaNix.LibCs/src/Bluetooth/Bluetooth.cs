using System;
using System.Globalization;

namespace VeldaNix.Bluetooth
{
    /// <summary>A 48-bit device address, written "AA:BB:CC:DD:EE:FF".</summary>
    public class BluetoothAddress
    {
        public readonly ulong Value;

        public BluetoothAddress(string text)
        {
            Value = ulong.Parse(text.Replace(":", "").Replace("-", ""), NumberStyles.HexNumber);
        }

        public BluetoothAddress(ulong value)
        {
            Value = value & 0xFFFFFFFFFFFFUL;
        }

        public override string ToString()
        {
            string s = Value.ToString("X12");
            return string.Join(":", s.Substring(0, 2), s.Substring(2, 2), s.Substring(4, 2), s.Substring(6, 2), s.Substring(8, 2), s.Substring(10, 2));
        }

        public override bool Equals(object o)
        {
            BluetoothAddress a = o as BluetoothAddress;
            return a != null && a.Value == Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }

    /// <summary>A GATT service or characteristic UUID; two UUIDs with the same value are equal.</summary>
    public class BluetoothUuid
    {
        public readonly Guid Value;

        public BluetoothUuid(string text)
        {
            Value = new Guid(text);
        }

        public override string ToString()
        {
            return Value.ToString().ToUpper();
        }

        public override bool Equals(object o)
        {
            BluetoothUuid u = o as BluetoothUuid;
            return u != null && u.Value == Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }
}

namespace VeldaNix.Bluetooth.BLE
{
    /// <summary>A device seen by a scan.</summary>
    public class DeviceInfo
    {
        public BluetoothAddress Address;
        public string Name;
        public string Status;

        public DeviceInfo(BluetoothAddress address, string name, string status)
        {
            Address = address;
            Name = name;
            Status = status;
        }

        public string GetNameString()
        {
            return Name ?? "";
        }

        public string GetStatusString()
        {
            return Status ?? "";
        }
    }

    /// <summary>The host's Bluetooth Low Energy interface.</summary>
    public abstract class Adapter
    {
        /// <summary>Called on a worker thread when a scan ends; a null list means the scan failed.</summary>
        public delegate void ScanTerminatedCallback(DeviceInfo[] list);

        public abstract bool Open();
        public abstract void Close();
        public abstract void StartScan(int duration_ms, ScanTerminatedCallback callback);
        public abstract Device CreateDevice(BluetoothAddress address);
    }

    /// <summary>A remote GATT device.</summary>
    public abstract class Device
    {
        public delegate void DisconnectedCallback(Device device);
        public delegate void NotificationCallback(Device device, BluetoothUuid characteristic, byte[] value);

        /// <summary>reconnect: let the host reconnect on its own after a loss of link.</summary>
        public abstract bool Connect(bool reconnect, DisconnectedCallback onDisconnected, NotificationCallback onNotification);
        public abstract void Disconnect();
        public abstract bool EnableCharacteristicEvents(BluetoothUuid characteristic);
        public abstract bool WriteCharacteristic(BluetoothUuid characteristic, byte[] value);
    }
}
