using System;

namespace VeldaNix.SmartReader.Data
{
    /// <summary>
    /// One tag event reported by a reader: where and how the tag was read, its UID, whether it
    /// was inserted or removed, and the data and details that came with it. A reader link fills
    /// it in from its own frame format (e.g. ScRdrFrame.ToTagEvent).
    /// </summary>
    public class TagEvent
    {
        public byte Interface { get; protected set; }
        public bool HasInterface { get; protected set; }
        public byte Protocol { get; protected set; }
        public bool HasProtocol { get; protected set; }
        public byte Template { get; protected set; }
        public bool HasTemplate { get; protected set; }
        public byte Rssi { get; protected set; }
        public bool HasRssi { get; protected set; }
        public byte[] Uid { get; protected set; }
        public bool IsInsert { get; protected set; }
        public bool IsRemove { get; protected set; }
        public byte[] Data { get; protected set; }
        public bool DataIsText { get; protected set; }
        public byte[] Details { get; protected set; }
        public bool DetailsIsText { get; protected set; }
        public bool Valid { get; protected set; }
    }
}
