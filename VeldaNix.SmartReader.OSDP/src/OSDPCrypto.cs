/*
 * Provides static AES-CBC encryption and decryption with zero padding, plus random nonce
 * generation from one shared generator; when Debug is set, each AES call logs its input and output
 * in hex.
 */
using System.Security.Cryptography;
using VeldaNix.LibCs;

namespace VeldaNix.SmartReader.OSDP
{
    public class OSDPCrypto
    {
        public static bool Debug = false;

        private static RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();

        public static byte[] AES_Encrypt(byte[] PlainText, byte[] key, byte[] iv)
        {
            if (Debug) Logger.Debug("AES_Encrypt <- " + BinConvert.ToHex(PlainText));

            // A null IV becomes 16 zero bytes, one AES block.
            if (iv == null)
                iv = new byte[16];

            using AesCryptoServiceProvider AES = new AesCryptoServiceProvider();
            AES.BlockSize = 128;
            AES.Key = key;
            AES.IV = iv;
            // Zero padding rounds the ciphertext up to whole 16-byte blocks, so a 20-byte
            // plaintext gives 32 bytes.
            AES.Padding = PaddingMode.Zeros; //PS: Do not use PKCS or you risk an erroneous padding!
            AES.Mode = CipherMode.CBC;
            using ICryptoTransform AesEncrypt = AES.CreateEncryptor(key, iv);

            byte[] CypherText = AesEncrypt.TransformFinalBlock(PlainText, 0, PlainText.Length);

            if (Debug) Logger.Debug("            -> " + BinConvert.ToHex(CypherText));

            return CypherText;
        }

        public static byte[] AES_Decrypt(byte[] CypherText, byte[] key, byte[] iv)
        {
            if (Debug) Logger.Debug("AES_Decrypt <- " + BinConvert.ToHex(CypherText));

            if (iv == null)
                iv = new byte[16];

            using AesCryptoServiceProvider AES = new AesCryptoServiceProvider();
            AES.BlockSize = 128;
            AES.Key = key;
            AES.IV = iv;
            AES.Padding = PaddingMode.Zeros; //PS: Do not use PKCS or you risk an erroneous padding!
            AES.Mode = CipherMode.CBC;
            using ICryptoTransform AesDecrypt = AES.CreateDecryptor(key, iv);

            // Zero padding is not stripped here, so the result is as long as the ciphertext and
            // may end with added zero bytes.
            byte[] PlainText = AesDecrypt.TransformFinalBlock(CypherText, 0, CypherText.Length);

            if (Debug) Logger.Debug("            -> " + BinConvert.ToHex(PlainText));

            return PlainText;
        }

        public static byte[] GenerateNonce(int length)
        {
            var buf = new byte[length];
            // Fills the buffer from the shared static generator; a length of 0 returns an empty
            // array.
            rng.GetBytes(buf);
            return buf;
        }
    }
}
