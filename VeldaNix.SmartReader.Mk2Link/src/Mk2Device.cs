/*
 * Sends I-blocks over a transport that a subclass supplies through SendFrame. Blocks go out as
 * plain frames when the device is Active and as encrypted frames when it is ActiveSecure. Each
 * secure frame uses the current send sequence in its CMAC and then advances it, and its last
 * cipher block becomes the next frame's IV.
 */
using System;

namespace VeldaNix.SmartReader.Mk2Link
{
    public abstract class Mk2Device
    {
        protected enum DeviceState { Unknown, Active, ActiveSecure, Error }

        private uint SendSequence;
        private byte[] SendIV;

        private uint ReceiveSequence;
        private byte[] ReceiveIV;

        private byte[] CipherKey;
        private byte[] CMACKey;

        protected DeviceState deviceState;

        protected abstract bool SendFrame(byte[] frame);

        protected bool SendIBlock(byte[] payload)
        {
            // Any state other than Active or ActiveSecure sends nothing and returns false.
            switch (deviceState)
            {
                case DeviceState.Active:
                    {
                        byte[] frame = Mk2Protocol.CreateFrame((byte)Mk2Protocol.BlockType.I, null);
                        return SendFrame(frame);
                    }

                case DeviceState.ActiveSecure:
                    {
                        byte[] securePayload = CreateSecurePayload((byte)Mk2Protocol.BlockType.I_S, null);
                        byte[] frame = Mk2Protocol.CreateFrameSecure((byte)Mk2Protocol.BlockType.I_S, securePayload);
                        return SendFrame(frame);
                    }

                default:
                    return false;
            }
        }

        public bool SendKeepAlive()
        {
            return SendIBlock(null);
        }

        /// <summary>
        /// Joins payload, the 8-byte CMAC and padding, then encrypts the result under CipherKey
        /// with SendIV; CMACKey must hold 16 bytes, since CalculateCMAC returns null otherwise.
        /// </summary>
        private byte[] CreateSecurePayload(byte type, byte[] buffer)
        {
            byte payloadLength;
            if (buffer == null)
                payloadLength = 0;
            else
                payloadLength = (byte)buffer.Length;

            // The buffers for CMAC and cipher
            byte[] cmac = Mk2Protocol.CalculateCMAC(type, buffer, CMACKey, SendSequence);
            SendSequence++;

            // Padding
            int paddingLength = 16 - ((payloadLength + cmac.Length) % 16);
            byte[] padding = new byte[paddingLength];
            for (int i = 0; i < paddingLength; i++) padding[i] = (byte)paddingLength;

            byte[] cipherBuffer = new byte[payloadLength + cmac.Length + paddingLength];
            int o = 0;
            for (int i = 0; i < payloadLength; i++) cipherBuffer[o++] = buffer[i];
            for (int i = 0; i < cmac.Length; i++) cipherBuffer[o++] = cmac[i];
            for (int i = 0; i < padding.Length; i++) cipherBuffer[o++] = padding[i];

            byte[] cipherText = Mk2Protocol.AESCipher(cipherBuffer, CipherKey, SendIV);

            // The last cipher block becomes the IV of the next secure frame, so SendIV must
            // already hold 16 bytes.
            Array.ConstrainedCopy(cipherText, cipherText.Length - 16, SendIV, 0, 16);

            return cipherText;
        }
    }
}
