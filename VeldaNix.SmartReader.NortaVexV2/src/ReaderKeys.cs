using System;
using System.Security.Cryptography;

using VeldaNix.LibCs;
using VeldaNix.SmartReader.Config;

namespace VeldaNix.SmartReader.NortaVexV2
{
    /// <summary>
    /// The public half of a brand's NortaVex V2 key pair, for readers: verifies the signature of
    /// card content (RSA-2048, PKCS#1 v1.5, SHA-256). Loaded from the key file that
    /// nortavex-key-tool writes (see WriterKeys.ExportJSON); only "brand" and "public" are read.
    /// </summary>
    public class ReaderKeys
    {
        internal const int KeySize = 2048;

        protected readonly RSACryptoServiceProvider rsa;

        /// <summary>The brand the keys belong to, 2 bytes.</summary>
        public byte[] BrandId { get; private set; }

        /// <summary>Names the key pair: the first 8 bytes of SHA-256 of the public modulus.</summary>
        public byte[] KeyId { get; private set; }

        /// <summary>Length of a signature in bytes (256).</summary>
        public int SignatureSize
        {
            get { return rsa.KeySize / 8; }
        }

        internal ReaderKeys(byte[] brandId, RSACryptoServiceProvider rsa)
        {
            this.rsa = rsa;
            BrandId = brandId;
            using (var sha = SHA256.Create())
                KeyId = BinUtils.Copy(sha.ComputeHash(rsa.ExportParameters(false).Modulus), 0, 8);
        }

        public bool Verify(byte[] data, byte[] signature)
        {
            try
            {
                return signature != null && rsa.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
            // Mono reads an empty signature past its end
            catch (Exception e) when (e is CryptographicException || e is IndexOutOfRangeException)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads a key of a key file: "brand" (hex, 2 bytes) and keyName (base64 CSP blob).
        /// Null when either is missing or invalid.
        /// </summary>
        internal static RSACryptoServiceProvider ReadKey(JSONObject json, string keyName, out byte[] brandId)
        {
            brandId = BinConvert.HexToBytes(json.GetString("brand"));
            string key = json.GetString(keyName);
            if (brandId == null || brandId.Length != 2 || key == null)
                return null;
            var rsa = new RSACryptoServiceProvider();
            try
            {
                rsa.ImportCspBlob(Convert.FromBase64String(key));
                return rsa;
            }
            // Mono reads a short blob past its end
            catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                rsa.Dispose();
                return null;
            }
        }

        internal static ReaderKeys FromJSON(JSONObject json)
        {
            byte[] brandId;
            RSACryptoServiceProvider rsa = ReadKey(json, "public", out brandId);
            return rsa == null ? null : new ReaderKeys(brandId, rsa);
        }

        /// <summary>
        /// Loads keys of one kind from a key file (a protected one is unprotected in memory). Null,
        /// with an error in interaction, when it can't be read or holds no valid keys of that kind.
        /// </summary>
        internal static T Load<T>(string file, ref Interaction interaction, string kind, Func<JSONObject, T> fromJSON) where T : class
        {
            JSONConfig config = JSONConfig.CreateFromFile(file, ref interaction);
            if (config == null || !config.SetProtect(false, ref interaction))
                return null;
            T keys = fromJSON(config.Content);
            if (keys == null)
                interaction = new Interaction(InteractionType.Error, string.Format("The file \"{0}\" holds no valid NortaVex V2 {1} keys", file, kind));
            return keys;
        }

        public static ReaderKeys LoadFromFile(string file, ref Interaction interaction)
        {
            return Load(file, ref interaction, "public", FromJSON);
        }
    }
}
