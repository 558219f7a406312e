/*
 * Parses a semicolon-separated text frame into a TagEvent. ToTagEvent only wraps the private
 * ScRdrTagEvent constructor. That constructor fills the TagEvent fields and sets Valid only if it
 * reaches the end without an early return or exception. The result is never null, so a failed
 * parse shows only through Valid.
 */
using VeldaNix.LibCs;
using VeldaNix.SmartReader.Data;
using System;

namespace VeldaNix.SmartReader.ScRdrLink
{
    public class ScRdrFrame
    {
        public static TagEvent ToTagEvent(string frame) => new ScRdrTagEvent(frame);

        private class ScRdrTagEvent : TagEvent
        {
            public ScRdrTagEvent(string frame)
            {
                try
                {
                    // Upper-casing comes first, so the prefix check ignores case, but quoted Data
                    // and Details text is upper-cased too.
                    frame = frame.ToUpper();
                    if (!frame.StartsWith("$SCRDR;"))
                        return;
                    // Exactly one '*' is allowed; text after it is not read, and a second '*'
                    // anywhere rejects the frame.
                    string[] parts = frame.Split('*');
                    if (parts.Length != 2)
                        return;
                    // fields[0] is the "$SCRDR" prefix. Splitting is on every ';', so quoted text
                    // cannot carry a ';'.
                    string[] fields = parts[0].Split(';');
                    // The one-byte fields 1 to 4 are read only when exactly two characters long;
                    // an empty or other-length field leaves its value and Has flag unset.
                    if (fields.Length > 1 && fields[1].Length == 2)
                    {
                        this.Interface = BinConvert.HexToByte(fields[1]);
                        this.HasInterface = true;
                    }
                    if (fields.Length > 2 && fields[2].Length == 2)
                    {
                        this.Protocol = BinConvert.HexToByte(fields[2]);
                        this.HasProtocol = true;
                    }
                    if (fields.Length > 3 && fields[3].Length == 2)
                    {
                        this.Template = BinConvert.HexToByte(fields[3]);
                        this.HasTemplate = true;
                    }
                    if (fields.Length > 4 && fields[4].Length == 2)
                    {
                        this.Rssi = BinConvert.HexToByte(fields[4]);
                        this.HasRssi = true;
                    }
                    // Uid, Data and Details have no length check and are handed to HexToBytes as
                    // they are.
                    if (fields.Length > 5)
                        this.Uid = BinConvert.HexToBytes(fields[5]);
                    if (fields.Length > 6)
                    {
                        // Any value other than I, R or IR, including an empty field, leaves both
                        // IsInsert and IsRemove unset.
                        switch (fields[6])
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
                    if (fields.Length > 7)
                    {
                        // A field wrapped in double quotes is stored as the UTF-8 bytes of the
                        // text between the quotes, e.g. "AB" in quotes gives 0x41 0x42; anything
                        // else is read as hex.
                        if (fields[7].StartsWith("\"") && fields[7].EndsWith("\""))
                        {
                            this.DataIsText = true;
                            this.Data = StrUtils.ToBytes_UTF8(fields[7].Substring(1, fields[7].Length - 2), false);
                        }
                        else
                            this.Data = BinConvert.HexToBytes(fields[7]);
                    }
                    if (fields.Length > 8)
                    {
                        if (fields[8].StartsWith("\"") && fields[8].EndsWith("\""))
                        {
                            this.DetailsIsText = true;
                            this.Details = StrUtils.ToBytes_UTF8(fields[8].Substring(1, fields[8].Length - 2), false);
                        }
                        else
                            this.Details = BinConvert.HexToBytes(fields[8]);
                    }
                    // An exception above skips this line through the empty catch, so fields set
                    // before it stay in place but Valid is not set.
                    this.Valid = true;
                }
                catch
                {
                }
            }
        }
    }
}
