// Stand-in for the Windows Bluetooth Low Energy adapter (WindowsAdapter.Instance) that MultiConf's
// SelectReaderForm and ReaderBle use. No BLE radio can be had here, so the adapter "sees" one
// emulated VeldaNix BLE reader that speaks ReaderBle's framing on characteristic
// 1254FC72-336E-4BB2-A0A8-71C7D28D73CE (fragmented commands in, notifications out). The reader
// keeps its state in a text file, one "key=value" a line (registers as "reg.XX=HEX"):
// $VELDANIX_BLE_SIM, else /tmp/veldanix-ble-reader.sim. The reader is in range while that file
// exists.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace VeldaNix.Bluetooth.BLE
{
    public class WindowsAdapter : Adapter
    {
        static WindowsAdapter instance = new WindowsAdapter();

        public static WindowsAdapter Instance { get { return instance; } }

        internal static string StatePath
        {
            get { return Environment.GetEnvironmentVariable("VELDANIX_BLE_SIM") ?? "/tmp/veldanix-ble-reader.sim"; }
        }

        internal static readonly BluetoothAddress SimAddress = new BluetoothAddress("C0:FF:EE:00:7F:01");

        bool open;
        object scanLock = new object();

        public override bool Open()
        {
            open = true;
            return true;
        }

        public override void Close()
        {
            open = false;
        }

        public override void StartScan(int duration_ms, ScanTerminatedCallback callback)
        {
            bool wasOpen = open;
            Thread t = new Thread(() =>
            {
                // One scan at a time: a scan asked for during another runs after it
                lock (scanLock)
                {
                Thread.Sleep(Math.Min(duration_ms, 500));
                if (!wasOpen)
                    callback(null);
                else if (File.Exists(StatePath))
                    callback(new DeviceInfo[] { new DeviceInfo(SimAddress, "VeldaNix BLE Reader (sim)", "Connectable") });
                else
                    callback(new DeviceInfo[0]);
                }
            });
            t.IsBackground = true;
            t.Start();
        }

        public override Device CreateDevice(BluetoothAddress address)
        {
            return new SimulatedBleReader(address);
        }
    }

    /// <summary>The emulated reader behind one GATT connection.</summary>
    internal class SimulatedBleReader : Device
    {
        static readonly BluetoothUuid Characteristic = new BluetoothUuid("1254FC72-336E-4BB2-A0A8-71C7D28D73CE");

        BluetoothAddress address;
        NotificationCallback notify;
        DisconnectedCallback disconnected;
        bool connected, events;
        List<byte> command = new List<byte>();
        byte opcode;

        public SimulatedBleReader(BluetoothAddress address)
        {
            this.address = address;
        }

        public override bool Connect(bool reconnect, DisconnectedCallback onDisconnected, NotificationCallback onNotification)
        {
            if (!address.Equals(WindowsAdapter.SimAddress) || !File.Exists(WindowsAdapter.StatePath))
                return false;
            notify = onNotification;
            disconnected = onDisconnected;
            connected = true;
            return true;
        }

        public override void Disconnect()
        {
            if (connected && disconnected != null)
                disconnected(this);
            connected = false;
        }

        public override bool EnableCharacteristicEvents(BluetoothUuid characteristic)
        {
            if (!connected || !characteristic.Equals(Characteristic))
                return false;
            events = true;
            return true;
        }

        /// <summary>
        /// First fragment [1+k | 0x20 if more][opcode][k bytes]; next ones [k | 0x80 | 0x40 toggle | 0x20 if more][k bytes].
        /// </summary>
        public override bool WriteCharacteristic(BluetoothUuid characteristic, byte[] value)
        {
            if (!connected || !characteristic.Equals(Characteristic) || value == null || value.Length < 1 || !File.Exists(WindowsAdapter.StatePath))
                return false;
            byte h = value[0];
            bool more = (h & 0x20) != 0;
            if ((h & 0x80) == 0)
            {
                int k = (h & 0x1F) - 1;
                if (k < 0 || value.Length != 2 + k)
                    return false;
                opcode = value[1];
                command.Clear();
                for (int i = 0; i < k; i++) command.Add(value[2 + i]);
            }
            else
            {
                int k = h & 0x1F;
                if (value.Length != 1 + k)
                    return false;
                for (int i = 0; i < k; i++) command.Add(value[1 + i]);
            }
            if (!more)
                Execute(opcode, command.ToArray());
            return true;
        }

        void Execute(byte op, byte[] payload)
        {
            Dictionary<string, string> d = Load();
            byte status = 0;
            byte[] data = new byte[0];
            switch (op)
            {
                case 0x20: // GET VERSION
                    string v;
                    data = Encoding.UTF8.GetBytes(d.TryGetValue("version", out v) ? v : "2.07");
                    break;
                case 0x9F: // WINK
                    d["winks"] = (Count(d, "winks") + 1).ToString();
                    break;
                case 0x0D: // WRITE CONFIG REGISTER
                    if (payload.Length < 1) { status = 1; break; }
                    string key = "reg." + payload[0].ToString("X2");
                    if (payload.Length == 1) d.Remove(key);
                    else d[key] = BitConverter.ToString(payload, 1).Replace("-", "");
                    break;
                case 0x8E: // RESET
                    if (payload.Length == 2 && payload[0] == 0xDE && payload[1] == 0xAD)
                    {
                        d["resets"] = (Count(d, "resets") + 1).ToString();
                        Save(d);
                        return; // restarts without answering
                    }
                    status = 1;
                    break;
                default:
                    status = 1;
                    break;
            }
            Save(d);
            byte[] reply = new byte[2 + data.Length];
            reply[0] = (byte)(1 + data.Length);
            reply[1] = status;
            Array.Copy(data, 0, reply, 2, data.Length);
            if (events && notify != null)
            {
                NotificationCallback cb = notify;
                ThreadPool.QueueUserWorkItem(_ => cb(this, Characteristic, reply));
            }
        }

        static int Count(Dictionary<string, string> d, string key)
        {
            string v;
            return d.TryGetValue(key, out v) ? int.Parse(v) : 0;
        }

        static Dictionary<string, string> Load()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(WindowsAdapter.StatePath))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                    d[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return d;
        }

        static void Save(Dictionary<string, string> d)
        {
            List<string> keys = new List<string>(d.Keys);
            keys.Sort(StringComparer.Ordinal);
            StringBuilder sb = new StringBuilder();
            foreach (string k in keys)
                sb.Append(k).Append('=').Append(d[k]).Append('\n');
            File.WriteAllText(WindowsAdapter.StatePath, sb.ToString());
        }
    }
}
