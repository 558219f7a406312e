/*
 * Emulates an OSDP peripheral device in memory: Exchange takes a downlink frame or buffer and
 * returns the reply. It answers CHLNG and SCRYPT itself, building a new device-role
 * OSDPSecureChannel for each challenge, and passes other commands to HandleCommand. Once SCRYPT
 * succeeds, every reply carries a MAC and non-empty replies are also ciphered, with the channel
 * attached to the reply frame.
 */
using System;
using System.Collections.Generic;

using VeldaNix.LibCs;

namespace VeldaNix.SmartReader.OSDP
{
    /// <summary>
    /// This class just emulates an OSDP Peripheral Device, for testing purposes
    /// </summary>
    public class OSDPVirtualPeripheralDevice
    {
        public static bool Debug = true;

        public byte Address { get; private set; }

        byte[] clientID;
        OSDPSecureChannel secureChannel;
        bool secureSessionActive;

        /// <summary>
        /// Keys by index. A CHLNG selects one through its first SecBlockData byte, and a missing
        /// index throws KeyNotFoundException.
        /// </summary>
        private Dictionary<byte, byte[]> keys = new Dictionary<byte, byte[]>();

        int frameCounter = 0;

        public OSDPVirtualPeripheralDevice(byte address, byte[] clientID)
        {
            this.Address = address;
            this.clientID = clientID;
        }

        public void SetKey(byte keyIndex, byte[] keyValue)
        {
            keys[keyIndex] = keyValue;
        }

        /// <summary>
        /// Length of the next FMT test payload. It rises by one per secure POLL, and FMT replies
        /// stop once it reaches 128.
        /// </summary>
        int testCounter = 0;

        /// <summary>
        /// Fills in the reply code and data for ordinary commands. Secure POLLs get zero-filled FMT
        /// payloads of 0, 1, ..., 127 bytes and then ACK. POLLs outside a session get ACK, and
        /// every other command gets NACK.
        /// </summary>
        private void HandleCommand(OSDPFrame downlinkFrame, ref OSDPFrame uplinkFrame)
        {
            switch (downlinkFrame.Code)
            {
                // Empty, response = NAK
                default:
                    uplinkFrame.Code = OSDP.NACK;
                    break;

                case OSDP.POLL:
                    if (secureSessionActive && (testCounter < 128))
                    {
                        uplinkFrame.Code = OSDP.FMT;
                        uplinkFrame.Data = new byte[testCounter];
                        testCounter++;
                    } else {
                        uplinkFrame.Code = OSDP.ACK;
                    }
                    break;
            }
        }

        /// <summary>
        /// Throws on frames for other addresses and returns null on frames that fail the MAC check
        /// or deciphering. The reply copies the sequence and CRC mode from the command.
        /// </summary>
        public OSDPFrame Exchange(OSDPFrame downlinkFrame)
        {
            if (downlinkFrame.Address != Address)
                throw new Exception("This frame is not for me");

            frameCounter++;

            Logger.Trace("VirtualPeripheralDevice[{0:X02}].Exchange", Address);
            Logger.Trace("In: " + downlinkFrame.ToString());

            if (!downlinkFrame.ValidateCMACAndDecipher(secureChannel, true))
            {
                Logger.Trace("Security error");
                return null;
            }

            OSDPFrame uplinkFrame = new OSDPFrame();
            uplinkFrame.Address = Address;
            uplinkFrame.IsReply = true;
            uplinkFrame.Sequence = downlinkFrame.Sequence;
            uplinkFrame.UseCrc16 = downlinkFrame.UseCrc16;

            switch (downlinkFrame.Code)
            {
                // Each challenge discards the old session and channel, so a new handshake always
                // starts from fresh state.
                case OSDP.CHLNG:
                    {
                        secureSessionActive = false;
                        secureChannel = new OSDPSecureChannel(OSDPSecureChannel.SecureChannelRole.Device);

                        secureChannel.HandleCHLNG(downlinkFrame.Data);

                        uplinkFrame.Code = OSDP.CCRYPT;
                        uplinkFrame.HasSecureBlock = true;
                        uplinkFrame.SecBlockType = 0x12;
                        uplinkFrame.SecBlockData = new byte[1];
                        uplinkFrame.IsCiphered = false;
                        uplinkFrame.HasCmac = false;
                        uplinkFrame.Data = secureChannel.GetCCRYPT(clientID, keys[downlinkFrame.SecBlockData[0]]);
                    }
                    break;

                // SCRYPT needs an earlier CHLNG to have created the channel. A wrong server
                // cryptogram throws instead of producing a reply.
                case OSDP.SCRYPT:
                    {
                        if (!secureChannel.HandleSCRYPT(downlinkFrame.Data))
                            throw new Exception("HandleSCRYPT returned false");

                        secureSessionActive = true;

                        uplinkFrame.Code = OSDP.RMAC_I;
                        uplinkFrame.HasSecureBlock = true;
                        uplinkFrame.SecBlockType = 0x14;
                        uplinkFrame.SecBlockData = new byte[] { 0x01 };
                        uplinkFrame.IsCiphered = false;
                        uplinkFrame.HasCmac = false;
                        uplinkFrame.Data = secureChannel.GetRMACI();
                    }
                    break;

                default:
                    {
                        HandleCommand(downlinkFrame, ref uplinkFrame);

                        // Inside a session, replies with data get a 0x18 block, a MAC and
                        // ciphering; empty replies get a 0x16 block and a MAC only.
                        if (secureSessionActive)
                        {
                            if ((uplinkFrame.Data != null) && (uplinkFrame.Data.Length > 0))
                            {
                                uplinkFrame.AddSecBlock(0x18);
                                uplinkFrame.HasCmac = true;
                                uplinkFrame.IsCiphered = true;
                            }
                            else {
                                uplinkFrame.AddSecBlock(0x16);
                                uplinkFrame.HasCmac = true;
                            }
                        }
                    }
                    break;
            }
            Logger.Trace("Out:" + uplinkFrame.ToString());

            // Handshake replies carry neither a MAC nor ciphered data, so they go out without the
            // channel.
            if (uplinkFrame.IsCiphered || uplinkFrame.HasCmac)
                uplinkFrame.SecureChannel = secureChannel;

            return uplinkFrame;
        }

        /// <summary>
        /// Byte-level wrapper: a null reply from the frame overload stays null; otherwise the reply
        /// is serialized.
        /// </summary>
        public byte[] Exchange(byte[] downlinkBuffer)
        {
            OSDPFrame downlinkFrame = OSDPFrame.Deserialize(downlinkBuffer);
            OSDPFrame uplinkFrame = Exchange(downlinkFrame);

            if (uplinkFrame == null)
                return null;

            return uplinkFrame.Serialize();
        }
    }
}
