using System;
using System.Linq;

namespace VeldaNix.SmartReader.OSDP
{
    // Encapsulates a peripheral device state and a control panel
    // This class is not thead-safe, it is meant to be used only within control panel lock

    public class OSDPPeripheralDevice
    {
        public bool IsReader = false;
        public byte[] DeviceIdentification = null;
        public byte[] DeviceCapabilities = null;

        // True if PDID and PDCAP should be asked in next frame
        private bool WantDetails = false;

        public OSDPFrame LastReceivedFrame { get { return lastReceivedFrame; } }

        public OSDPPeripheralDevice(OSDPControlPanel ControlPanel, byte Address, byte[] ClientID, bool AssumePresent = false)
        {
            this.ControlPanel = ControlPanel;
            this.Address = Address;
            this.ClientId = ClientID;

            // Giving a client ID makes it mandatory for secure sessions; null allows any client
            // identity.
            if (ClientID != null)
                CheckClientID = true;

            // Presumed presence skips the initial POLL at sequence 0 and lets the first frame
            // carry real work.
            IsPresent = AssumePresent;

            // Frames MUST start with sequence 0
            Sequence = 0;
        }

        public OSDPControlPanel GetCP()
        {
            return ControlPanel;
        }

        public byte GetAddress()
        {
            return Address;
        }

        // ===== Sequence management =====

        public void IncrementSequence()
        {
            this.Sequence += 1;

            // Sequence cycles 1, 2, 3, 1 and never returns to 0 here; 0 is produced only by
            // ResetSequence, so a device that went absent restarts from 0 while a present one
            // never reuses it.
            if (this.Sequence >= 4)
                this.Sequence = 1;
        }

        public void ResetSequence()
        {
            VeldaNix.LibCs.Logger.Debug("PD{0:X02}: reset sequence", Address);
            this.Sequence = 0;
        }

        public void RequestDeviceDetails()
        {
            WantDetails = true;
        }

        // ===== Manage pending send frame =====

        public void PrepareSend(byte Code, byte[] Data = null)
        {
            nextSendFrame = OSDPFrame.Create(Address, Code, Data);
        }

        public void PrepareSendMfg(byte Code, byte[] Oui, byte SubCode, byte[] Data = null)
        {
            nextSendFrame = OSDPFrame.CreateMfg(Address, Code, Oui, SubCode, Data);
        }

        public void PrepareSendMfg(byte SubCode, byte[] Data = null)
        {
            PrepareSendMfg(OSDP.CMD_MFG, OSDP.OUI, SubCode, Data);
        }

        // ===== Test commands =====

        private bool CheckTestResponse(int uplinkLength)
        {
            if (lastReceivedFrame == null)
            {
                VeldaNix.LibCs.Logger.Debug("No response");
                return false;
            }

            if (lastReceivedFrame.Code != OSDP.REPLY_MFG)
            {
                VeldaNix.LibCs.Logger.Debug("Response is not MFGREP");
                return false;
            }

            if (!VeldaNix.LibCs.BinUtils.Equals(lastReceivedFrame.MfgOui, OSDP.OUI))
            {
                VeldaNix.LibCs.Logger.Debug("Wrong OUI in response");
                return false;
            }

            if (lastReceivedFrame.MfgCode != OSDP.MFG_TEST)
            {
                VeldaNix.LibCs.Logger.Debug("Response is not MFGREP.TEST");
                return false;
            }

            if (lastReceivedFrame.MfgData.Length != uplinkLength)
            {
                VeldaNix.LibCs.Logger.Debug("Response length is incorrect");
                return false;
            }

            return true;
        }

        public bool TestUplink(int uplinkLength)
        {
            byte[] cmdData = new byte[2];

            // The expected reply length is sent little-endian in two bytes, so 300 becomes 0x2C,
            // 0x01; lengths above 65535 are truncated.
            cmdData[0] = (byte)uplinkLength;
            cmdData[1] = (byte)(uplinkLength >> 8);

            PrepareSendMfg(OSDP.MFG_TEST, cmdData);
            // SingleStep is expected to run one exchange with this device, so the reply checked
            // next belongs to the frame just queued.
            ControlPanel.SingleStep(Address);

            return CheckTestResponse(uplinkLength);
        }

        public bool TestDownlink(int downlinkLength)
        {
            // An expected reply length of 0 asks the device to answer with empty test data, which
            // CheckTestResponse(0) requires.
            byte[] cmdData = new byte[2 + downlinkLength];

            cmdData[0] = 0;
            cmdData[1] = 0;

            // The filler repeats the letters A to Z, so 30 bytes give A to Z followed by A to D.
            for (int i = 0; i < downlinkLength; i++)
                cmdData[2 + i] = (byte)(0x41 + (i % 26));

            PrepareSendMfg(OSDP.MFG_TEST, cmdData);
            ControlPanel.SingleStep(Address);

            return CheckTestResponse(0);
        }

        public bool TestExchange(int downlinkLength, int uplinkLength = -1)
        {
            // A negative uplink length means the reply is expected to be as long as the data sent.
            if (uplinkLength < 0)
                uplinkLength = downlinkLength;

            byte[] cmdData = new byte[2 + downlinkLength];

            cmdData[0] = (byte) uplinkLength;
            cmdData[1] = (byte)(uplinkLength >> 8);

            for (int i = 0; i < downlinkLength; i++)
                cmdData[2 + i] = (byte)(0x41 + (i % 26));

            PrepareSendMfg(OSDP.MFG_TEST, cmdData);
            ControlPanel.SingleStep(Address);

            return CheckTestResponse(uplinkLength);
        }

        // ===== Manage secure session =====
        private enum SecureSessionStatusE
        {
            Inactive = 0,
            OpenRequested, SentCHLNGWaitCCRYPT, ReceivedCCRYPT, SentSCRYPTWaitRMACI, ReceivedRMACI,
            Active,
            Error
        };

        // ClientID is the client's identity (set by user, requested), or null if it can be anonymous
        private byte[] ClientId;

        // True if all secure session must come with this clientID (i.e. refuse anonymous secure session)
        private bool CheckClientID;

        // Index of the Peripheral Device DB entry I'll use to open the secure session
        private byte SecureSessionKeyIndex;

        // Secure session status
        private SecureSessionStatusE SecureSessionStatus;

        // Secure channel
        private OSDPSecureChannel secureChannel;

        /// <summary>
        /// The handshake begins on the next turn while the device is present; the key index is sent
        /// with CHLNG and checked in CCRYPT.
        /// </summary>
        public void OpenSecureSession(byte SecureSessionKeyIndex)
        {
            this.SecureSessionKeyIndex = SecureSessionKeyIndex;
            SecureSessionStatus = SecureSessionStatusE.OpenRequested;
        }

        /// <summary>
        /// Only the state changes; the secure channel object is kept until the next open replaces
        /// it.
        /// </summary>
        public void CloseSecureSession()
        {
            SecureSessionStatus = SecureSessionStatusE.Inactive;
        }

        public bool InSecureSession()
        {
            return (SecureSessionStatus == SecureSessionStatusE.Active);
        }

        // ===== Manage state machine =====

        // - Outgoing frames

        // Time to wait between failed attempts, when device answers BUSY 
        private const int BUSY_DELAY_MS = 500;

        // True when we are sure presence of device is confirmed
        private bool IsPresent;

        public byte[] last_command = null;
        public byte Sequence;
        public byte com_errors = 0;
        public bool is_scheduled = false;
        
        // Reference to control panel and PD's address
        private OSDPControlPanel ControlPanel;
        private byte Address;
        
        // Frame to send next time it is our turn
        private OSDPFrame nextSendFrame = null;
        private OSDPFrame lastSentFrame = null;

        private OSDPFrame lastReceivedFrame = null;

        public OSDPFrame GetNextDownlinkFrame()
        {
            VeldaNix.LibCs.Logger.Debug("PD{0:X02}: get next frame", Address);
            OSDPFrame txFrame = new OSDPFrame();

            // This frame is for me
            txFrame.Address = this.Address;

            // Catch the moment the session becomes erroneous
            if (SecureSessionStatus == SecureSessionStatusE.Error)
            {
                IsPresent = false;
                SecureSessionStatus = SecureSessionStatusE.OpenRequested;
            }

            // While absent, the pending frame, any details request and the session handshake are
            // all left untouched and only POLL goes out.
            if (!IsPresent)
            {
                // If device is not present, poll regularly to see if it has returned

                ResetSequence();
                txFrame.Sequence = Sequence;
                txFrame.Code = OSDP.CMD_POLL;
            }
            else
            {
                // Otherwise, do our work

                IncrementSequence();
                txFrame.Sequence = Sequence;

                switch (SecureSessionStatus)
                {
                    case SecureSessionStatusE.Inactive:
                    case SecureSessionStatusE.Active:
                        // No session handshake in progress => no action
                        break;

                    // A fresh secure channel is built on every open, including after an error, so
                    // values from an earlier handshake are never reused. A CHLNG or SCRYPT that got
                    // no reply before this turn starts the handshake again.
                    case SecureSessionStatusE.OpenRequested:
                    case SecureSessionStatusE.SentCHLNGWaitCCRYPT:
                    case SecureSessionStatusE.SentSCRYPTWaitRMACI:
                        // I'm asked to open a secure session:
                        // - build a new instance of my secure channel
                        secureChannel = new OSDPSecureChannel(OSDPSecureChannel.SecureChannelRole.Controller);
                        // - send CHLNG
                        txFrame.Code = OSDP.CMD_CHLNG;
                        txFrame.AddSecBlock(0x11, SecureSessionKeyIndex);
                        txFrame.Data = secureChannel.GetCHLNG();
                        // - wait for CCRYPT
                        SecureSessionStatus = SecureSessionStatusE.SentCHLNGWaitCCRYPT;
                        break;

                    case SecureSessionStatusE.ReceivedCCRYPT:
                        // I have received a valid CCRYPT: send SCRYPT
                        txFrame.Code = OSDP.CMD_SCRYPT;
                        txFrame.AddSecBlock(0x13, SecureSessionKeyIndex);
                        txFrame.Data = secureChannel.GetSCRYPT();
                        // - wait for RMAC_I
                        SecureSessionStatus = SecureSessionStatusE.SentSCRYPTWaitRMACI;
                        break;

                    // The frame built on this turn already goes out secured, because the Active
                    // branch below runs in the same call.
                    case SecureSessionStatusE.ReceivedRMACI:
                        // I have received a valid RMAC_I: the session is opened !
                        SecureSessionStatus = SecureSessionStatusE.Active;
                        break;

                    default:
                        throw new Exception("Incoherent security status");
                }

                // Only outside a handshake step is the queued command or a details request sent;
                // during CHLNG or SCRYPT the pending frame stays queued for a later turn.
                if (SecureSessionStatus == SecureSessionStatusE.Inactive || SecureSessionStatus == SecureSessionStatusE.Active)
                {
                    // Initial value for code
                    txFrame.Code = OSDP.CMD_POLL;

                    // A queued command takes priority over reading details and is consumed once,
                    // even if its reply never arrives.
                    if (nextSendFrame != null)
                    {
                        // If there is a frame to telegram, it overwrites the default value
                        txFrame.Code = nextSendFrame.Code;
                        txFrame.Data = nextSendFrame.Data;
                        nextSendFrame = null;
                    }
                    else if (WantDetails)
                    {
                        // If I need to read again the peripheral's capabilities
                        // forge the relevant frame (CMD_ID or CMD_CAP)
                        if (DeviceIdentification == null)
                        {
                            txFrame.Code = OSDP.CMD_ID;
                        }
                        else if (DeviceCapabilities == null)
                        {
                            txFrame.Code = OSDP.CMD_CAP;
                        }
                        else
                        {
                            WantDetails = false;
                        }
                    }

                    // Frames with data are ciphered and MACed under block 0x17; frames without
                    // data get only a MAC under block 0x15.
                    if (SecureSessionStatus == SecureSessionStatusE.Active)
                    {
                        // We are in an active secure session => build secure blocks around our command
                        if (txFrame.Data != null)
                        {
                            txFrame.AddSecBlock(0x17);
                            txFrame.IsCiphered = true;
                            txFrame.HasCmac = true;
                        }
                        else
                        {
                            txFrame.AddSecBlock(0x15);
                            txFrame.HasCmac = true;
                        }
                        txFrame.SecureChannel = secureChannel;
                    }
                }
            }

            lastSentFrame = txFrame;
            // Only a reply to this frame may be checked from now on
            lastReceivedFrame = null;

            return txFrame;
        }

        public void HandleUplinkFrame(OSDPFrame uplinkFrame)
        {
            if (!uplinkFrame.IsReply)
                throw new Exception("This frame is not a reply!");

            if (uplinkFrame.Address != Address)
                throw new Exception("This frame is not for me!");

            VeldaNix.LibCs.Logger.Debug("PD{0:X02}: handler", Address);

            // A reply whose sequence differs from the one last sent is dropped without touching
            // lastReceivedFrame, presence or session state, so a late reply to an earlier command
            // cannot advance the handshake.
            if (uplinkFrame.Sequence != Sequence)
            {
                // Reply sequence number doesn't match value we used for last command sent

                VeldaNix.LibCs.Logger.Trace("PD{0:X02}: wrong sequence", Address);

                return;
            }

            lastReceivedFrame = uplinkFrame;

            if (!IsPresent)
            {
                IsPresent = true;

                VeldaNix.LibCs.Logger.Trace("PD{0:X02}: now present", Address);

                if (uplinkFrame.Code == OSDP.ACK)
                {
                    // First reply of a returning device: skip this frame
                    // and retry later with POLL

                    return;
                }
            }

            // Handle secure channels

            switch (SecureSessionStatus)
            {
                case SecureSessionStatusE.Inactive:
                    // While inactive, any reply carrying a secure block, MAC or cipher flag is
                    // discarded before its code is looked at.
                    if (uplinkFrame.HasSecureBlock || uplinkFrame.HasCmac || uplinkFrame.IsCiphered)
                    {
                        // Outside a secure channel, reply to secure channel command = error
                        VeldaNix.LibCs.Logger.Trace("PD{0:X02}: discarding secure frame received outside secure channel", Address);
                        return;
                    }
                    break;

                case SecureSessionStatusE.SentCHLNGWaitCCRYPT:
                case SecureSessionStatusE.SentSCRYPTWaitRMACI:
                case SecureSessionStatusE.Active:
                    // In every secured state a reply with no secure block moves the session to
                    // Error, which GetNextDownlinkFrame turns into a new attempt.
                    if (!uplinkFrame.HasSecureBlock)
                    {
                        VeldaNix.LibCs.Logger.Trace("PD{0:X02}: secure block is missing", Address);
                        SecureSessionStatus = SecureSessionStatusE.Error;
                        return;
                    }
                    break;

                // In the Error or Received states the reply is only logged and the handling
                // continues, so a PDID or PDCAP reply is still stored below.
                default:
                    // Any other state = wait for error recovery
                    VeldaNix.LibCs.Logger.Trace("PD{0:X02}: discarding frame received while trying to recover from security error", Address);
                    break;
            }

            switch (SecureSessionStatus)
            {
                case SecureSessionStatusE.Inactive:
                    // No secure block on both in and out = standard frame
                    break;

                case SecureSessionStatusE.Active:
                    // Check CMAC and decipher
                    if (!uplinkFrame.ValidateCMACAndDecipher(secureChannel, true))
                    {
                        VeldaNix.LibCs.Logger.Trace("PD{0:X02}: security error", Address);
                        SecureSessionStatus = SecureSessionStatusE.Error;
                        return;
                    }
                    break;

                case SecureSessionStatusE.SentCHLNGWaitCCRYPT:
                    // Back in error state in case of trouble
                    SecureSessionStatus = SecureSessionStatusE.Error;

                    if (uplinkFrame.Code != OSDP.REPLY_CCRYPT)
                    {
                        VeldaNix.LibCs.Logger.Trace("PD{0:X02}: expecting CCRYPT({1:X02}), got {2:X02} instead", Address, OSDP.REPLY_CCRYPT, uplinkFrame.Code);
                        return;
                    }
                    if (uplinkFrame.SecBlockType != 0x12)
                    {
                        VeldaNix.LibCs.Logger.Trace("PD{0:X02}: invalid SEC_BLK_TYPE for CCRYPT", Address);
                        return;
                    }
                    // The first byte of the security block data must echo the key index sent with
                    // CHLNG.
                    if (uplinkFrame.SecBlockData == null || uplinkFrame.SecBlockData[0] != SecureSessionKeyIndex)
                    {
                        VeldaNix.LibCs.Logger.Trace("PD{0:X02}: invalid SEC_BLK_DATA for CCRYPT", Address);
                        return;
                    }
                    if (!secureChannel.HandleCCRYPT(uplinkFrame.Data, SecureSessionKeyIndex, ControlPanel, out byte[] uplinkClientID))
                    {
                        VeldaNix.LibCs.Logger.Trace("PD{0:X02}: CCRYPT is invalid", Address);
                        return;
                    }
                    // The client ID given to the constructor is enforced only when it is not null;
                    // with null the identity reported in CCRYPT is accepted as is.
                    if (ClientId != null && CheckClientID && !VeldaNix.LibCs.BinUtils.Equals(uplinkClientID, ClientId))
                    {
                        VeldaNix.LibCs.Logger.Trace("PD{0:X02}: CCRYPT comes from clientID {1} instead of {2}",
                            Address, VeldaNix.LibCs.BinConvert.ToHex(uplinkClientID), VeldaNix.LibCs.BinConvert.ToHex(ClientId));
                        return;
                    }
                    SecureSessionStatus = SecureSessionStatusE.ReceivedCCRYPT;
                    break;

                case SecureSessionStatusE.SentSCRYPTWaitRMACI:
                    // Back in error state in case of trouble
                    SecureSessionStatus = SecureSessionStatusE.Error;

                    if (uplinkFrame.Code != OSDP.REPLY_RMAC)
                    {
                        VeldaNix.LibCs.Logger.Trace("PD{0:X02}: expecting RMAC({1:X02}), got {2:X02} instead", Address, OSDP.REPLY_RMAC, uplinkFrame.Code);
                        return;
                    }
                    if (uplinkFrame.SecBlockType != 0x14)
                    {
                        VeldaNix.LibCs.Logger.Trace("PD{0:X02}: invalid SEC_BLK_TYPE for RMAC", Address);
                        return;
                    }
                    // RMAC_I must carry 1 as the first byte of its security block data.
                    if (uplinkFrame.SecBlockData == null || uplinkFrame.SecBlockData[0] != 1)
                    {
                        VeldaNix.LibCs.Logger.Trace("PD{0:X02}: invalid SEC_BLK_DATA for RMAC", Address);
                        return;
                    }
                    if (!secureChannel.HandleRMACI(uplinkFrame.Data))
                    {
                        VeldaNix.LibCs.Logger.Trace("PD{0:X02}: invalid RMACI", Address);
                        return;
                    }
                    SecureSessionStatus = SecureSessionStatusE.ReceivedRMACI;
                    break;
            }

            // Identity and capabilities are stored from any reply that reaches this point, in or
            // out of a secure session, and replace previous values.
            switch (uplinkFrame.Code)
            {
                case OSDP.REPLY_PDID:

                    DeviceIdentification = uplinkFrame.Data;

                    VeldaNix.LibCs.Logger.Trace("Got PDID: " + VeldaNix.LibCs.BinConvert.ToHex(DeviceIdentification));

                    break;

                case OSDP.REPLY_PDCAP:

                    DeviceCapabilities = uplinkFrame.Data;

                    VeldaNix.LibCs.Logger.Trace("Got PDCAP: " + VeldaNix.LibCs.BinConvert.ToHex(DeviceCapabilities));

                    break;
            }
        }
    }
}
