using System;
using System.Security.Cryptography;

using VeldaNix.LibCs;

namespace VeldaNix.SmartReader.NortaVexV2
{
    /// <summary>
    /// A brand's whole NortaVex V2 key pair, for the card writer: signs card content, and (as
    /// ReaderKeys) verifies it. Key file (ExportJSON, written by nortavex-key-tool):
    ///   {"title": text, "brand": hex (2 bytes), "public": base64, "private": base64}
    /// where public/private are the RSA key as the framework's CSP key blobs.
    /// </summary>
    public class WriterKeys : ReaderKeys
    {
        internal WriterKeys(byte[] brandId, RSACryptoServiceProvider rsa) : base(brandId, rsa)
        {
        }

        /// <summary>The signature of data (SignatureSize bytes).</summary>
        public byte[] Sign(byte[] data)
        {
            return rsa.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }

        public JSONObject ExportJSON(string title)
        {
            var json = new JSONObject();
            json.SetString("title", title);
            json.SetString("brand", BinConvert.ToHex(BrandId));
            json.SetString("public", Convert.ToBase64String(rsa.ExportCspBlob(false)));
            json.SetString("private", Convert.ToBase64String(rsa.ExportCspBlob(true)));
            return json;
        }

        internal new static WriterKeys FromJSON(JSONObject json)
        {
            byte[] brandId;
            RSACryptoServiceProvider rsa = ReadKey(json, "private", out brandId);
            return (rsa == null || rsa.PublicOnly) ? null : new WriterKeys(brandId, rsa);
        }

        public new static WriterKeys LoadFromFile(string file, ref Interaction interaction)
        {
            return Load(file, ref interaction, "private", FromJSON);
        }
    }
}
