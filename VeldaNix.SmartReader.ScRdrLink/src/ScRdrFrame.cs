using VeldaNix.LibCs;
using VeldaNix.SmartReader.Data;
using System;

namespace VeldaNix.SmartReader.ScRdrLink
{
    /// <summary>
    /// Parses reader text lines of the form
    /// "$SCRDR;interface;protocol;template;rssi;uid;I|R|IR;data;details*suffix".
    /// </summary>
    public class ScRdrFrame
    {
        public static TagEvent ToTagEvent(string frame) => new ScRdrFrame.ScRdrTagEvent(frame);

        private class ScRdrTagEvent : TagEvent
        {
            /// <summary>
            /// Valid becomes true only after the whole line parses. Any exception leaves Valid
            /// false, with the fields read before it kept.
            /// </summary>
            public ScRdrTagEvent(string frame)
            {
                try
                {
                    // The whole line is upper-cased first, so the prefix check ignores case, and
                    // quoted text in data or details also arrives upper-cased.
                    frame = frame.ToUpper();
                    if (!frame.StartsWith("$SCRDR;"))
                        return;
                    // There must be exactly one '*'. The text after it is not read here.
                    string[] strArray = frame.Split('*');
                    if (strArray.Length != 2)
                        return;
                    string[] source = strArray[0].Split(';');
                    // Single-byte fields count only when they are exactly two hex digits.
                    // Otherwise they are skipped and their Has flag stays false.
                    if (source.Length > 1 && source[1].Length == 2)
                    {
                        this.Interface = BinConvert.HexToByte(source[1]);
                        this.HasInterface = true;
                    }
                    if (source.Length > 2 && source[2].Length == 2)
                    {
                        this.Protocol = BinConvert.HexToByte(source[2]);
                        this.HasProtocol = true;
                    }
                    if (source.Length > 3 && source[3].Length == 2)
                    {
                        this.Template = BinConvert.HexToByte(source[3]);
                        this.HasTemplate = true;
                    }
                    if (source.Length > 4 && source[4].Length == 2)
                    {
                        this.Rssi = BinConvert.HexToByte(source[4]);
                        this.HasRssi = true;
                    }
                    if (source.Length > 5)
                        this.Uid = BinConvert.HexToBytes(source[5]);
                    if (source.Length > 6)
                    {
                        // Any other marker, including an empty one, sets neither flag.
                        switch (source[6])
                        {
                            case "I":
                                this.IsInsert = true;
                                break;
                            case "R":
                                this.IsRemove = true;
                                break;
                            case "IR":
                                this.IsInsert = true;
                                this.IsRemove = true;
                                break;
                        }
                    }
                    if (source.Length > 7)
                    {
                        // A field wrapped in double quotes is text and is stored as UTF-8 without
                        // the quotes. Anything else is parsed as hex.
                        if (source[7].StartsWith("\"") && source[7].EndsWith("\""))
                        {
                            this.DataIsText = true;
                            this.Data = StrUtils.ToBytes_UTF8(source[7].Substring(1, source[7].Length - 2), false);
                        }
                        else
                            this.Data = BinConvert.HexToBytes(source[7]);
                    }
                    if (source.Length > 8)
                    {
                        if (source[8].StartsWith("\"") && source[8].EndsWith("\""))
                        {
                            this.DetailsIsText = true;
                            this.Details = StrUtils.ToBytes_UTF8(source[8].Substring(1, source[8].Length - 2), false);
                        }
                        else
                            this.Details = BinConvert.HexToBytes(source[8]);
                    }
                    this.Valid = true;
                }
                catch
                {
                }
            }
        }
    }
}
