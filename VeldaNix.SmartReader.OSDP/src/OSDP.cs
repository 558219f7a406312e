/*
 * Gathers the byte values of OSDP in one static class: frame-header fields and masks, command and
 * reply codes, manufacturer subcommands, NAK error codes, capability function codes and device
 * status numbers. The later blocks, the enum and OSDPv2 re-export the same values under other
 * names, each bound at compile time to its base constant, so both spellings always compare equal.
 */
namespace VeldaNix.SmartReader.OSDP {
    using System;

    public static class OSDP {
        public const Int32 REPLY_DELAY = 200; /* ms */
        /// <summary>
        /// Milliseconds that OSDPCommSerial.SendFrame sleeps after each write, so every serial send
        /// blocks for at least this long.
        /// </summary>
        public const Int32 WAIT_SLOW_BUS = 50; /* ms */

        /// <summary>
        /// Addresses are 7-bit, so 0x7F, the largest value ADDR_MASK keeps, is the broadcast
        /// address; a reply sets REPLY_FLAG_ADDR on top, e.g. device 0x05 answers with 0x85, and
        /// 0x85 &amp; ADDR_MASK gives 0x05 back.
        /// </summary>
        public const byte BROADCAST_ADDR = 0x7F;
        /// <summary>
        /// KEYPPAD is also 0x53, so this value means start-of-message only in the first byte of a
        /// frame.
        /// </summary>
        public const byte SOM = 0x53;
        public const byte REPLY_FLAG_ADDR = 0x80;
        public const byte ADDR_MASK = 0x7F;
        /// <summary>
        /// Control-byte fields: bits 0-1 hold the sequence number 0 to 3, bit 2 set means a CRC
        /// follows instead of a one-byte checksum, and bit 3 set means a security control block is
        /// present.
        /// </summary>
        public const byte SQN_MASK = 0x03;
        public const byte CKSUM_CRC_MASK = 0x04;
        public const byte SCB_MASK = 0x08;

        /* Commands */
        public const byte POLL = 0x60;
        /// <summary>
        /// Commands and replies use separate code spaces, so equal values such as CHLNG and CCRYPT
        /// (0x76) or CONT and BUSY (0x79) never clash; the direction of the frame tells them apart.
        /// No command here uses 0x78.
        /// </summary>
        public const byte ID = 0x61;
        public const byte CAP = 0x62;
        public const byte DIAG = 0x63;
        public const byte LSTAT = 0x64;
        public const byte ISTAT = 0x65;
        public const byte OSTAT = 0x66;
        public const byte RSTAT = 0x67;
        public const byte OUT = 0x68;
        public const byte LED = 0x69;
        public const byte BUZ = 0x6A;
        public const byte TEXT = 0x6B;
        public const byte RMODE = 0x6C;
        public const byte TDSET = 0x6D;
        public const byte COMSET = 0x6E;
        public const byte DATA = 0x6F;
        public const byte XMIT = 0x70;
        public const byte PROMPT = 0x71;
        public const byte SPE = 0x72;
        public const byte BIOREAD = 0x73;
        public const byte BIOMATCH = 0x74;
        public const byte KEYSET = 0x75;
        public const byte CHLNG = 0x76;
        public const byte SCRYPT = 0x77;
        public const byte CONT = 0x79;
        public const byte ABORT = 0x7A;
        public const byte MAXREPLY = 0x7B;
        /// <summary>
        /// Same 0x80 as REPLY_FLAG_ADDR, but one is a command code and the other an address bit.
        /// </summary>
        public const byte MFG = 0x80;       /* MFG for VeldaNix */

        /* MFG subcommands */
        public const byte MFG_WRITE_REGISTER = 0x1E;
        /// <summary>
        /// Subcommand bytes that follow MFG; MfgRepCmds takes its values from these, so renumbering
        /// one here changes the enum too.
        /// </summary>
        public const byte MFG_CLEAR_REGISTER = 0x1C;
        public const byte MFG_LOAD_KEY = 0x23;                  /* Used in MFG_CLEAR_REGISTER */
        public const byte MFG_TEST = 0x0E;                      /* Used in MFG_WRITE_REGISTER */
        public const byte MFG_LED = 0x12;
        public const byte MFG_RESET = 0x02;

        /// <summary>
        /// Declared static readonly because C# constants cannot be arrays; this one array instance
        /// is shared by every caller.
        /// </summary>
        public static readonly byte[] OUI = new byte[]{ 0xF5, 0x65, 0x3F };

        /* Replies */
        public const byte ACK = 0x40;
        public const byte NACK = 0x41;
        public const byte PDID = 0x45;
        public const byte PDCAP = 0x46;
        public const byte LSTATR = 0x48;
        public const byte ISTATR = 0x49;
        public const byte OSTATR = 0x4A;
        public const byte RSTATR = 0x4B;
        public const byte RAW = 0x50;
        public const byte FMT = 0x51;
        public const byte PRES = 0x52;
        public const byte KEYPPAD = 0x53;
        public const byte COM = 0x54;
        public const byte SCREP = 0x55;
        public const byte SPER = 0x56;
        public const byte BIOREADR = 0x57;
        public const byte BIOMATCHR = 0x58;
        public const byte CCRYPT = 0x76;    /* PD challenge and server cryptogram */
        public const byte RMAC_I = 0x78;    /* R-MAC response */
        public const byte MFGREP = 0x90;    /* MFG reply for VeldaNix */
        public const byte BUSY = 0x79;      /* PD busy - hold off POLL */
        public const byte XRD = 0xB1;       /* Standard extended read response, as per SIA AC-003 */

        /// <summary>
        /// Statuses start at 1, so a zero byte such as default(byte) matches none of them.
        /// </summary>
        public const byte DEVICE_STATUS_CREATED = 1;
        public const byte DEVICE_STATUS_STARTING = 2;
        public const byte DEVICE_STATUS_STARTED = 3;
        public const byte DEVICE_STATUS_DISCONNECTED = 4;
        public const byte DEVICE_STATUS_CONNECTION_FAILED = 5;
        public const byte DEVICE_STATUS_CONNECTED = 6;
        public const byte DEVICE_STATUS_TERMINATED = 7;
        public const byte DEVICE_STATUS_DISPOSED = 8;

        /* Capabilities */
        public const byte CONTACT_STATUS_MONITORING = 0x01;
        public const byte OUTPUT_CONTROL = 0x02;
        public const byte CARD_DATA_FORMAT = 0x03;
        public const byte READER_LED_CONTROL = 0x04;
        public const byte READER_AUDIBLE_OUTPUT = 0x05;
        public const byte READER_TEXT_OUTPUT = 0x06;
        public const byte TIME_KEEPING = 0x07;
        public const byte CHECK_CHARACTER_SUPPORT = 0x08;
        public const byte COMMUNICATION_SECURITY = 0x09;
        public const byte RECEIVE_BUFFERSIZE = 0x0A;
        public const byte LARGEST_COMBINIED_MESSAGE_SIZE = 0x0B;
        public const byte SMART_CARD_SUPPORT = 0x0C;
        public const byte READERS = 0x0D; /* legacy, this is the old tuple Function Code,Number of Bodies */
        public const byte BIOMETRICS = 0x0E;
        /* The same codes under the names the control panel and the peripheral device use */
        public const byte OsdpSom = SOM;
        /// <summary>
        /// Each alias is a const copied into every assembly that reads it when that assembly is
        /// compiled; after changing a base value, those assemblies must be rebuilt for the alias to
        /// follow.
        /// </summary>
        public const byte AddressMask = ADDR_MASK;
        public const byte Command_Poll = POLL;
        public const byte Command_ID = ID;
        public const byte Command_LED = LED;
        public const byte Command_BUZ = BUZ;
        public const byte Command_Config = COMSET;
        /// <summary>
        /// The MFG command is 0x80, while Reply_MfgRep below is the MFGREP reply 0x90.
        /// </summary>
        public const byte Command_MfgRep = MFG;
        public const byte Reply_ACK = ACK;
        public const byte Reply_NAK = NACK;
        public const byte Reply_Report_Id = PDID;
        public const byte Reply_Report_Cap = PDCAP;
        public const byte Reply_Report_LocalStatus = LSTATR;
        /// <summary>
        /// Maps to RSTATR, not LSTATR.
        /// </summary>
        public const byte Reply_Report_TamperStatus = RSTATR;
        public const byte Reply_Raw = RAW;
        public const byte Reply_ASCII = FMT;
        public const byte Reply_MfgRep = MFGREP;
        public const byte CMD_POLL = POLL;
        public const byte CMD_ID = ID;
        public const byte CMD_CAP = CAP;
        public const byte CMD_CHLNG = CHLNG;
        public const byte CMD_SCRYPT = SCRYPT;
        public const byte CMD_MFG = MFG;
        public const byte REPLY_PDID = PDID;
        public const byte REPLY_PDCAP = PDCAP;
        public const byte REPLY_CCRYPT = CCRYPT;
        public const byte REPLY_RMAC = RMAC_I;
        public const byte REPLY_MFG = MFGREP;

        /* NAK error codes */
        public const byte NAK_GeneralError = 0x01;
        /// <summary>
        /// Error codes carried in the data of a NACK reply, numbered 1 to 9.
        /// </summary>
        public const byte NAK_CmdLenError = 0x02;
        public const byte NAK_UnknownCmd = 0x03;
        public const byte NAK_UnexpectedSeqNum = 0x04;
        public const byte NAK_UnknownSecBlkType = 0x05;
        public const byte NAK_DecryptError = 0x06;
        public const byte NAK_BioTypeNotSupported = 0x07;
        public const byte NAK_BioFormatNotSupported = 0x08;
        public const byte NAK_RecordReject = 0x09;

        public const byte Capability_ContactStatus = CONTACT_STATUS_MONITORING;
        public const byte Capability_OutputControl = OUTPUT_CONTROL;
        public const byte Capability_CardDataFormat = CARD_DATA_FORMAT;
        public const byte Capability_ReaderLedControl = READER_LED_CONTROL;
        public const byte Capability_ReaderBuzzerControl = READER_AUDIBLE_OUTPUT;
        public const byte Capability_ReaderTextOutput = READER_TEXT_OUTPUT;
        public const byte Capability_TimeKeeping = TIME_KEEPING;
        public const byte Capability_CheckCharSupport = CHECK_CHARACTER_SUPPORT;
        public const byte Capability_CommSecurity = COMMUNICATION_SECURITY;
        public const byte Capability_RecvBufferSize = RECEIVE_BUFFERSIZE;
        public const byte Capability_LargestCombinedMsgSize = LARGEST_COMBINIED_MESSAGE_SIZE;
        public const byte Capability_SmartCardSupport = SMART_CARD_SUPPORT;
        public const byte Capability_Readers = READERS;
        public const byte Capability_Biometrics = BIOMETRICS;
    }

    /// <summary>
    /// Subcommands of the manufacturer command, under the names the control panel uses.
    /// </summary>
    public enum MfgRepCmds : byte
    {
        /// <summary>
        /// Casting any byte to MfgRepCmds succeeds, so a received subcommand outside these four
        /// needs Enum.IsDefined or a switch default to be caught.
        /// </summary>
        OSDP_MFGREP_CMD_RESET = OSDP.MFG_RESET,
        OSDP_MFGREP_CMD_CLEAR_REGISTERS = OSDP.MFG_CLEAR_REGISTER,
        OSDP_MFGREP_CMD_WRITE_REGISTER = OSDP.MFG_WRITE_REGISTER,
        OSDP_MFGREP_CMD_WRITE_SECURE_SECRET = OSDP.MFG_LOAD_KEY,
    }

    /// <summary>
    /// Reply codes under the names MultiConf uses.
    /// </summary>
    public static class OSDPv2
    {
        /// <summary>
        /// Only ACK and PDID are aliased here.
        /// </summary>
        public const byte OSDP_ACK = OSDP.ACK;
        public const byte OSDP_REPLY_PDID = OSDP.PDID;
    }


}
