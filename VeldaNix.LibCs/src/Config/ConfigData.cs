using System;
using System.Collections.Generic;
using System.IO;
using VeldaNix.LibCs;

namespace VeldaNix.SmartReader.Config
{
    /// <summary>
    /// A reader's configuration content: a list of TLV records, one per register (the tag is the
    /// register, a null value erases it back to its default). The serialized form is the records
    /// one after the other.
    /// </summary>
    public class ConfigData
    {
        /// <summary>
        /// The configuration record: the same TLV, under the name register lists use.
        /// </summary>
        public class TLV : global::VeldaNix.SmartReader.Config.TLV
        {
            public TLV(byte type, byte[] value) : base(type, value)
            {
            }
        }

        private readonly SortedDictionary<byte, global::VeldaNix.SmartReader.Config.TLV> records = new SortedDictionary<byte, global::VeldaNix.SmartReader.Config.TLV>();

        /// <summary>
        /// The content of a buffer of TLV records, cleaned up: when a register appears more than
        /// once the last record wins, and the records are kept in register order. Null when the
        /// buffer is empty or a record runs past its end.
        /// </summary>
        public static ConfigData FromBuffer(byte[] buffer)
        {
            if (buffer == null || buffer.Length == 0)
                return null;

            ConfigData result = new ConfigData();
            int offset = 0;
            while (offset < buffer.Length)
            {
                global::VeldaNix.SmartReader.Config.TLV tlv = global::VeldaNix.SmartReader.Config.TLV.Deserialize(buffer, ref offset);
                if (tlv == null)
                    return null;
                result.records[tlv.Tag] = tlv;
            }
            return result;
        }

        /// <summary>
        /// The content of a text file holding the TLV buffer in hex (spaces and line breaks are
        /// ignored), as given to --write-buffer.
        /// </summary>
        public static ConfigData LoadFromFile(string fileName, ref Interaction interaction)
        {
            string text;
            try
            {
                text = File.ReadAllText(fileName);
            }
            catch (Exception e)
            {
                interaction = new Interaction(InteractionType.Error, string.Format("Can't read \"{0}\": {1}", fileName, e.Message));
                return null;
            }

            ConfigData result = FromBuffer(BinConvert.ParseHex(string.Concat(text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))));
            if (result == null)
                interaction = new Interaction(InteractionType.Error, string.Format("\"{0}\" holds no valid content (hex TLV records)", fileName));
            return result;
        }

        public byte[] Serialize()
        {
            List<byte> result = new List<byte>();
            foreach (global::VeldaNix.SmartReader.Config.TLV tlv in records.Values)
                result.AddRange(tlv.Serialize());
            return result.ToArray();
        }
    }
}
