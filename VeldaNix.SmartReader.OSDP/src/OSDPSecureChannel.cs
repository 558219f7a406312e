/*
 * Implements both ends of the OSDP secure channel handshake and the frame cryptography that
 * follows it. The role is fixed at construction and checked by each handshake step. The controller
 * calls GetCHLNG; the device answers with HandleCHLNG and GetCCRYPT; the controller checks that
 * with HandleCCRYPT and sends GetSCRYPT; the device checks it with HandleSCRYPT and replies with
 * GetRMACI; the controller finishes with HandleRMACI. Both ends derive the same session keys and
 * cryptograms from the shared key and the two nonces. After that, each MAC and each cipher IV
 * comes from the other direction's last MAC, so both sides must process every frame in order.
 */
using System;
using System.Linq;

using VeldaNix.LibCs;

namespace VeldaNix.SmartReader.OSDP
{
    public class OSDPSecureChannel
    {
        public static bool Debug = false;

        /// <summary>
        /// If true uses fixed random numbers taken from the reference documentation,
        /// to allow for true functionnal tests
        /// </summary>
        public static bool UseTestRandoms = false;

        public enum SecureChannelRole
        {
            Controller = 0x00,
            Device = 0x01
        };

        /// <summary>
        /// A 16-byte key that both ends must hold. GetCCRYPT sets it on the device and HandleCCRYPT
        /// sets it on the controller. It is used only to derive the session keys.
        /// </summary>
        private byte[] shared_key;

        /// <summary>
        /// The 8-byte challenge, generated by GetCHLNG or taken in HandleCHLNG. Its first six bytes
        /// feed the session keys, and all eight feed the cryptograms.
        /// </summary>
        private byte[] nonce_controller;
        /// <summary>
        /// The 8-byte device nonce, generated in GetCCRYPT or read from bytes 8 to 15 of the CCRYPT
        /// payload.
        /// </summary>
        private byte[] nonce_device;

        /// <summary>
        /// Derived in GenerateSessionKeys. The ENC key ciphers data and makes the cryptograms, and
        /// the SMAC keys make the MACs.
        /// </summary>
        private byte[] session_enc_key;
        private byte[] session_smac1_key;
        private byte[] session_smac2_key;

        /// <summary>
        /// Chaining state. Each new MAC and each cipher IV is taken from the other direction's
        /// latest MAC. Both chains start from the RMAC-I value: the device stores it as sent in
        /// GetRMACI, and the controller stores it as received in HandleRMACI.
        /// </summary>
        private byte[] last_cmac_received;
        private byte[] last_cmac_sent;

        private SecureChannelRole role;

        public OSDPSecureChannel(SecureChannelRole role = SecureChannelRole.Controller)
        {
            this.role = role;
        }

        /// <summary>
        /// Guards the role-specific steps, so calling a step from the wrong side throws instead of
        /// mixing the two sides' state.
        /// </summary>
        void AssertController()
        {
            if (role != SecureChannelRole.Controller)
                throw new Exception("This method is only available to the controller");
        }

        void AssertDevice()
        {
            if (role != SecureChannelRole.Device)
                throw new Exception("This method is only available to the device");
        }

        /// <summary>
        /// Stores a fresh 8-byte controller nonce and returns it as the CHLNG payload. When the
        /// static UseTestRandoms is set, it uses the fixed test nonce instead. Calling it again
        /// replaces the nonce, so later steps follow the latest challenge.
        /// </summary>
        public byte[] GetCHLNG()
        {
            AssertController();

            if (UseTestRandoms)
            {
                nonce_controller = BinConvert.HexToBytes("B0B1B2B3B4B5B6B7");
            } else {
                nonce_controller = OSDPCrypto.GenerateNonce(8);
            }
            
            return nonce_controller;
        }

        /// <summary>
        /// Device side: keeps the controller's challenge, and any length other than 8 throws. It
        /// must come before GetCCRYPT, which needs the challenge to derive the keys.
        /// </summary>
        public void HandleCHLNG(byte[] payload)
        {
            AssertDevice();

            if ((payload == null) || (payload.Length != 8))
                throw new Exception("Invalid payload for CHLNG");
            
            nonce_controller = payload;
        }

        /// <summary>
        /// Device reply to the challenge. It stores the key, picks the device nonce, derives the
        /// session keys and then the client cryptogram, which needs the ENC key.
        /// </summary>
        public byte[] GetCCRYPT(byte[] clientId, byte[] key)
        {
            AssertDevice();

            if (clientId == null || clientId.Length != 8)
                throw new Exception("Invalid ClientID");
            if (key == null || key.Length != 16)
                throw new Exception("Invalid Key");
            
            shared_key = key;

            if (UseTestRandoms)
            {
                nonce_device = BinConvert.HexToBytes("A0A1A2A3A4A5A6A7");
            } else {
                nonce_device = OSDPCrypto.GenerateNonce(8);
            }

            GenerateSessionKeys();

            byte[] client_crypto = ComputeClientCrytogram();

            // Payload layout: client ID at bytes 0 to 7, device nonce at 8 to 15, client
            // cryptogram at 16 to 31.
            byte[] payload = new byte[32];
            Array.Copy(clientId, 0, payload, 0, 8);
            Array.Copy(nonce_device, 0, payload, 8, 8);
            Array.Copy(client_crypto, 0, payload, 16, 16);

            return payload;
        }

        /// <summary>
        /// First half of the controller's CCRYPT handling. It checks the role and the 32-byte
        /// length and extracts the client ID, which the caller may use to choose the key before
        /// HandleCCRYPT2 runs.
        /// </summary>
        void HandleCCRYPT1(byte[] payload, out byte[] ClientId)
        {
            AssertController();

            if ((payload == null) || (payload.Length != 32))
                throw new Exception("Invalid payload for CCRYPT");

            ClientId = new byte[8];
            Array.Copy(payload, 0, ClientId, 0, 8);
        }

        /// <summary>
        /// Relies on HandleCCRYPT1 having checked the role and length, and on shared_key being set.
        /// It reads the device nonce, derives the session keys and compares the received client
        /// cryptogram with a recomputed one. It returns false on a mismatch, as when the two sides
        /// hold different keys. The session keys are already replaced by then.
        /// </summary>
        bool HandleCCRYPT2(byte[] payload)
        {
            nonce_device = new byte[8];
            Array.Copy(payload, 8, nonce_device, 0, 8);

            GenerateSessionKeys();

            byte[] client_crypto_received = new byte[16];
            Array.Copy(payload, 16, client_crypto_received, 0, 16);

            byte[] client_crypto_computed = ComputeClientCrytogram();
            if (!BinUtils.Equals(client_crypto_received, client_crypto_computed))
                return false;

            return true;
        }

        /// <summary>
        /// Controller variant that asks the control panel for the key by index and client ID, so
        /// the key can depend on which device answered.
        /// </summary>
        public bool HandleCCRYPT(byte[] payload, byte KeyIndex, OSDPControlPanel ControlPanel, out byte[] ClientId)
        {
            HandleCCRYPT1(payload, out ClientId);

            shared_key = ControlPanel.GetKey(KeyIndex, ClientId);

            return this.HandleCCRYPT2(payload);
        }
        /// <summary>
        /// Variant with an explicit 16-byte key. Asking for diversification throws, so only the key
        /// as given is ever used.
        /// </summary>
        public bool HandleCCRYPT(byte[] payload, byte[] KeyValue, bool useKeyDiversification, out byte[] ClientId)
        {
            if (KeyValue == null || KeyValue.Length != 16)
                throw new Exception("Invalid Key");
            if (useKeyDiversification)
                throw new Exception("Key diversification is not yet implemented");

            HandleCCRYPT1(payload, out ClientId);

            shared_key = KeyValue;

            return this.HandleCCRYPT2(payload);
        }

        /// <summary>
        /// Controller proof of the key, valid only after HandleCCRYPT has set both nonces and the
        /// session keys.
        /// </summary>
        public byte[] GetSCRYPT()
        {
            AssertController();

            byte[] server_crypto = ComputeServerCrytogram();
            
            return server_crypto;
        }

        /// <summary>
        /// Device check of the controller's cryptogram: a wrong length throws, and a mismatch
        /// returns false.
        /// </summary>
        public bool HandleSCRYPT(byte[] payload)
        {
            AssertDevice();

            if ((payload == null) || (payload.Length != 16))
                throw new Exception("Invalid payload for SCRYPT");

            byte[] server_crypto_computed = ComputeServerCrytogram();
            if (!BinUtils.Equals(payload, server_crypto_computed))
                return false;
            
            return true;
        }

        /// <summary>
        /// Device reply that ends the handshake: the server cryptogram enciphered under SMAC1 and
        /// then SMAC2. Storing it as last_cmac_sent seeds the IV for the device's first
        /// received-frame MAC.
        /// </summary>
        public byte[] GetRMACI()
        {
            AssertDevice();

            byte[] server_crypto = ComputeServerCrytogram();
            last_cmac_sent = ComputeRMACI(server_crypto);

            return last_cmac_sent;
        }

        /// <summary>
        /// Controller check of the device's RMAC-I. On success the value becomes
        /// last_cmac_received, the IV for the first command MAC. On a mismatch the chain stays
        /// unset.
        /// </summary>
        public bool HandleRMACI(byte[] payload)
        {
            AssertController();

            if ((payload == null) || (payload.Length != 16))
                throw new Exception("Invalid payload for RMAC");

            byte[] server_crypto = ComputeServerCrytogram();
            byte[] rmaci = ComputeRMACI(server_crypto);
            if (!BinUtils.Equals(payload, rmaci))
                return false;

            last_cmac_received = rmaci;

            return true;
        }

        static byte[] CipherBlock(byte[] key_value, byte[] plain_block)
        {
            return plain_block;
        }

        /// <summary>
        /// Pads the data and enciphers it with the ENC key. Padding is always added: a 0x80 marker,
        /// then zeros up to the next multiple of 16, so 5 bytes become 16 and 16 bytes become 32.
        /// The IV needs last_cmac_received, so this works only once the chain has started.
        /// </summary>
        public byte[] EncipherSend(byte[] inData)
        {
            int length = inData.Length;
            length += 16 - (length % 16);

            byte[] in_data = new byte[length];
            Array.Copy(inData, 0, in_data, 0, inData.Length);
            in_data[inData.Length] = 0x80;

            // The IV is the last CMAC received, inverted
            byte[] iv = new byte[16];
            for (int i = 0; i < 16; i++)
                iv[i] = (byte)~last_cmac_received[i];

            Logger.Debug("EncipherSend({0},{1})", BinConvert.ToHex(in_data), BinConvert.ToHex(iv));
            byte[] out_data = OSDPCrypto.AES_Encrypt(in_data, session_enc_key, iv);
            Logger.Debug("--> {0}", BinConvert.ToHex(out_data));

            return out_data;
        }

        /// <summary>
        /// Reverses EncipherSend, using an IV built from the inverted last_cmac_sent, then strips
        /// the padding.
        /// </summary>
        public byte[] DecipherReceive(byte[] inData)
        {
            // The IV is the last CMAC sent, inverted
            byte[] iv = new byte[16];

            for (int i = 0; i < 16; i++)
                iv[i] = (byte)~last_cmac_sent[i];

            Logger.Debug("DecipherReceive({0},{1})", BinConvert.ToHex(inData), BinConvert.ToHex(iv));
            byte[] out_data = OSDPCrypto.AES_Decrypt(inData, session_enc_key, iv);
            Logger.Debug("--> {0}", BinConvert.ToHex(out_data));

            // Remove 10000000....
            int j = out_data.Length - 1;
            // Scans back over zeros to the 0x80 marker; any other byte before the marker returns
            // null. For a block starting 41 42 80 with zeros after, j stops at 2 and the result is
            // 41 42.
            while (out_data[j] != 0x80)
            {
                if (out_data[j] != 0x00)
                    return null;
                j--;
            }

            return BinUtils.Copy(out_data, 0, j);
        }

        /// <summary>
        /// Enciphers one block under SMAC1 and the result under SMAC2, both without an IV. Both
        /// sides use it for the RMAC-I.
        /// </summary>
        public byte[] ComputeRMACI(byte[] block)
        {
            byte[] out_data_1 = OSDPCrypto.AES_Encrypt(block, session_smac1_key, null);
            byte[] out_data_2 = OSDPCrypto.AES_Encrypt(out_data_1, session_smac2_key, null);

            return out_data_2;
        }

        /// <summary>
        /// MAC for an outgoing frame, chained from the last MAC received. The result becomes
        /// last_cmac_sent, and so the IV for the next received MAC and for deciphering the reply.
        /// </summary>
        public byte[] ComputeCMACSend(byte[] buffer, int length)
        {
            last_cmac_sent = ComputeCMAC(buffer, length, last_cmac_received);

            return last_cmac_sent;
        }

        /// <summary>
        /// Mirror of ComputeCMACSend for an incoming frame. It stores its result even if the caller
        /// then rejects the frame, so the chain always moves forward.
        /// </summary>
        public byte[] ComputeCMACReceive(byte[] buffer, int length)
        {
            last_cmac_received = ComputeCMAC(buffer, length, last_cmac_sent);

            return last_cmac_received;
        }

        /// <summary>
        /// CBC-style MAC over the first length bytes, where -1 means the whole buffer. Every block
        /// but the last goes through SMAC1, each chained from the previous result starting at iv,
        /// and the last block goes through SMAC2.
        /// </summary>
        public byte[] ComputeCMAC(byte[] buffer, int length, byte[] iv)
        {
            if (length == -1)
                length = buffer.Length;

            int length_16 = length;
            // Padding is added only when the length is not a multiple of 16, unlike EncipherSend.
            // For example, 20 bytes become 32 with 0x80 at index 20.
            if (length_16 % 16 != 0)
                length_16 += 16 - (length_16 % 16);

            byte[] cmac_input = new byte[length_16];

            Array.Copy(buffer, cmac_input, length);

            if (length_16 > length)
                cmac_input[length] = 0x80;

            Logger.Debug("ComputeCmac({0},{1})", BinConvert.ToHex(cmac_input), BinConvert.ToHex(iv));

            byte[] cmac;

            // A single block goes straight through SMAC2 with the given IV.
            if (length_16 == 16)
            {
                cmac = OSDPCrypto.AES_Encrypt(cmac_input, session_smac2_key, iv);
            }
            else
            {
                int i = 0;

                byte[] block = BinUtils.Copy(cmac_input, i, 16);
                i += 16;
                cmac = OSDPCrypto.AES_Encrypt(block, session_smac1_key, iv);

                // Trace for 48 bytes: block 0 goes under SMAC1 with iv, block 16 goes through the
                // loop because 16 < 32, and block 32 goes under SMAC2 after the loop.
                while (i < length_16 - 16)
                {
                    block = BinUtils.Copy(cmac_input, i, 16);
                    i += 16;
                    cmac = OSDPCrypto.AES_Encrypt(block, session_smac1_key, cmac);
                }

                block = BinUtils.Copy(cmac_input, i, 16);
                i += 16;
                cmac = OSDPCrypto.AES_Encrypt(block, session_smac2_key, cmac);
            }

            Logger.Debug("--> {0}", BinConvert.ToHex(cmac));

            return cmac;
        }

        /// <summary>
        /// Derives each session key by enciphering a zero-padded 16-byte block under the shared
        /// key, without an IV. Each block holds 0x01, a per-key second byte (0x82, 0x01 or 0x02)
        /// and the first six bytes of the controller nonce. It needs shared_key and
        /// nonce_controller set first; the device nonce plays no part.
        /// </summary>
        private void GenerateSessionKeys()
        {
            byte[] temp = new byte[16];
            temp[0] = 0x01;
            temp[1] = 0x82;
            for (int i = 0; i < 6; i++)
                temp[2 + i] = nonce_controller[i];
            session_enc_key = OSDPCrypto.AES_Encrypt(temp, shared_key, null);

            temp = new byte[16];
            temp[0] = 0x01;
            temp[1] = 0x01;
            for (int i = 0; i < 6; i++)
                temp[2 + i] = nonce_controller[i];
            session_smac1_key = OSDPCrypto.AES_Encrypt(temp, shared_key, null);

            temp = new byte[16];
            temp[0] = 0x01;
            temp[1] = 0x02;
            for (int i = 0; i < 6; i++)
                temp[2 + i] = nonce_controller[i];
            session_smac2_key = OSDPCrypto.AES_Encrypt(temp, shared_key, null);
        }

        /// <summary>
        /// Enciphers the controller nonce followed by the device nonce under the ENC key.
        /// ComputeServerCrytogram uses the reverse order, so the two proofs differ even for the
        /// same nonces.
        /// </summary>
        private byte[] ComputeClientCrytogram()
        {
            byte[] cryptogram = new byte[16];
            for (int i = 0; i < 8; i++)
                cryptogram[i] = nonce_controller[i];
            for (int i = 0; i < 8; i++)
                cryptogram[8 + i] = nonce_device[i];

            cryptogram = OSDPCrypto.AES_Encrypt(cryptogram, session_enc_key, null);

            return cryptogram;
        }

        private byte[] ComputeServerCrytogram()
        {
            byte[] cryptogram = new byte[16];
            for (int i = 0; i < 8; i++)
                cryptogram[i] = nonce_device[i];
            for (int i = 0; i < 8; i++)
                cryptogram[8 + i] = nonce_controller[i];

            cryptogram = OSDPCrypto.AES_Encrypt(cryptogram, session_enc_key, null);

            return cryptogram;
        }

        /// <summary>
        /// Sets a controller's private key and nonces directly, bypassing the handshake methods and
        /// their role checks. It then compares each session key, both cryptograms and the RMAC-I
        /// with expected hex, throwing on the first mismatch.
        /// </summary>
        public static void SelfTest()
        {
            Logger.Info("Running OSDPSecure self test");
            OSDPSecureChannel test = new OSDPSecureChannel(SecureChannelRole.Controller);

            // Good key
            test.shared_key = BinConvert.HexToBytes("303132333435363738393A3B3C3D3E3F");

            // Simulate challenge/response exchange
            test.nonce_controller = BinConvert.HexToBytes("B0B1B2B3B4B5B6B7");
            test.nonce_device = BinConvert.HexToBytes("A0A1A2A3A4A5A6A7");

            // Gen session keys
            test.GenerateSessionKeys();

            // Test session keys
            if (BinConvert.ToHex(test.session_enc_key).ToUpper() != "BF8DC2A8329ACB8C67C6D0CD9A451682")
                throw new Exception("OSDPSecure self test failed (ENC key)");
            if (BinConvert.ToHex(test.session_smac1_key).ToUpper() != "5E86C676603BDEE2D8BEAFE178637332")
                throw new Exception("OSDPSecure self test failed (SMAC1 key)");
            if (BinConvert.ToHex(test.session_smac2_key).ToUpper() != "6FDA86E857777E81132035758239172E")
                throw new Exception("OSDPSecure self test failed (SMAC2 key)");

            // Test client cryptogram
            byte[] client_crytogram = test.ComputeClientCrytogram();
            if (BinConvert.ToHex(client_crytogram).ToUpper() != "FDE5D2F428EC16312471EA3C02BD7796")
                throw new Exception("OSDPSecure self test failed (client cryptogram)");

            // Test server cryptogram
            byte[] server_crytogram = test.ComputeServerCrytogram();
            if (BinConvert.ToHex(server_crytogram).ToUpper() != "26D3356E07762D262801FC8E6665A891")
                throw new Exception("OSDPSecure self test failed (server cryptogram)");

            // Test RMAC generation
            byte[] rmaci = test.ComputeRMACI(server_crytogram);
            if (BinConvert.ToHex(rmaci).ToUpper() != "B2A30057EB98BA2229EC1F875662B524")
                throw new Exception("OSDPSecure self test failed (RMAC)");

            Logger.Info("OSDPSecure self test is OK");
        }
    }
}
