using System;

namespace VeldaNix.PCSC
{
    /// <summary>
    /// A connection to one PC/SC reader. Protocol "DIRECT" opens the reader itself (no card
    /// needed); any other value connects to the card with T=0 or T=1.
    /// </summary>
    public class SCardChannel
    {
        private string readerName;
        private IntPtr context = IntPtr.Zero;
        private IntPtr card = IntPtr.Zero;
        private bool hasContext;
        private bool connected;
        private uint protocol;

        public SCardChannel(string readerName)
        {
            this.readerName = readerName;
            ProtocolAsString = "T=0|T=1";
        }

        public string ProtocolAsString { get; set; }

        private bool OpenContext()
        {
            if (hasContext)
                return true;
            try
            {
                hasContext = NativeSCard.EstablishContext(out context) == 0;
            }
            catch (Exception)
            {
                hasContext = false;
            }
            return hasContext;
        }

        public bool CardPresent
        {
            get
            {
                if (!OpenContext())
                    return false;
                return (NativeSCard.GetEventState(context, readerName) & NativeSCard.STATE_PRESENT) != 0;
            }
        }

        public bool Connect()
        {
            if (connected)
                return true;
            if (!OpenContext())
                return false;

            uint share = NativeSCard.SHARE_SHARED;
            uint protocols = NativeSCard.PROTOCOL_T0 | NativeSCard.PROTOCOL_T1;
            if (ProtocolAsString != null && ProtocolAsString.ToUpper() == "DIRECT")
            {
                share = NativeSCard.SHARE_DIRECT;
                protocols = 0;
            }

            connected = NativeSCard.Connect(context, readerName, share, protocols, out card, out protocol) == 0;
            return connected;
        }

        public void Disconnect()
        {
            if (connected)
            {
                NativeSCard.Disconnect(card);
                connected = false;
            }
            if (hasContext)
            {
                NativeSCard.ReleaseContext(context);
                hasContext = false;
            }
        }

        /// <summary>
        /// Sends a vendor escape command to the reader; null when not connected or on failure.
        /// </summary>
        public CardBuffer Control(CardBuffer command)
        {
            if (!connected)
                return null;
            byte[] recv = new byte[258];
            int returned;
            if (NativeSCard.Control(card, command.GetBytes(), recv, out returned) != 0)
                return null;
            byte[] answer = new byte[returned];
            Array.Copy(recv, answer, returned);
            return new CardBuffer(answer);
        }

        /// <summary>
        /// Sends an APDU to the card; the answer (data and status word), null when not connected
        /// or on failure.
        /// </summary>
        public CardBuffer Transmit(CardBuffer command)
        {
            if (!connected)
                return null;
            byte[] recv = new byte[258];
            int returned;
            if (NativeSCard.Transmit(card, protocol, command.GetBytes(), recv, out returned) != 0)
                return null;
            byte[] answer = new byte[returned];
            Array.Copy(recv, answer, returned);
            return new CardBuffer(answer);
        }
    }
}
