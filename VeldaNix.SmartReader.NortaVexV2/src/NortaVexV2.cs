using System.Security.Cryptography;
using System.Text;

using VeldaNix.LibCs;

namespace VeldaNix.SmartReader.NortaVexV2
{
    /// <summary>
    /// NortaVex V2: card content signed with a brand's key pair (key side here; the card side is
    /// in NortaVexV2.Card.cs).
    /// </summary>
    public partial class NortaVexV2
    {
        /// <summary>
        /// A new key pair for a brand (brandId: 2 bytes).
        /// </summary>
        public static WriterKeys GenerateNewKeys(byte[] brandId)
        {
            return new WriterKeys(brandId, new RSACryptoServiceProvider(ReaderKeys.KeySize));
        }

        /// <summary>
        /// Generates keys, signs and verifies, checks that a tampered signature fails and that the
        /// keys' JSON reads back to keys that sign and verify the same.
        /// </summary>
        public static bool SelfTest()
        {
            byte[] data = Encoding.ASCII.GetBytes("NortaVex V2 self-test");
            WriterKeys keys = GenerateNewKeys(new byte[] { 0x12, 0xAB });
            byte[] signature = keys.Sign(data);
            if (signature.Length != keys.SignatureSize || !keys.Verify(data, signature))
                return Failed("a signature does not verify");

            byte[] tampered = (byte[])signature.Clone();
            tampered[10] ^= 0x01;
            if (keys.Verify(data, tampered))
                return Failed("a tampered signature verifies");

            JSONObject json = JSONObject.Parse(keys.ExportJSON("self-test").ToString());
            WriterKeys writer = json == null ? null : WriterKeys.FromJSON(json);
            ReaderKeys reader = json == null ? null : ReaderKeys.FromJSON(json);
            if (writer == null || reader == null)
                return Failed("the keys' JSON does not read back");
            if (!BinUtils.Equals(reader.BrandId, keys.BrandId) || !BinUtils.Equals(reader.KeyId, keys.KeyId)
                || !BinUtils.Equals(writer.KeyId, keys.KeyId) || !reader.Verify(data, signature) || !keys.Verify(data, writer.Sign(data)))
                return Failed("the keys read back from JSON differ");

            Logger.Debug("NortaVexV2 self-test passed");
            return true;
        }

        private static bool Failed(string why)
        {
            Logger.Error("NortaVexV2 self-test: {0}", why);
            return false;
        }
    }
}
