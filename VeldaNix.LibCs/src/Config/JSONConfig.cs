using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using VeldaNix.LibCs;

namespace VeldaNix.SmartReader.Config
{
    /// <summary>
    /// A JSON configuration file (a .multiconf.json file, a key file). A plain file is its content
    /// object itself. A protected file says so in clear and holds its content unreadable and
    /// tamper-evident:
    ///   {"protected": true, "iv": base64, "data": base64, "mac": base64}
    /// where data is the content's JSON text (UTF-8) encrypted with AES-256-CBC (PKCS#7) under iv,
    /// and mac the HMAC-SHA256 of iv followed by data. Both keys are the library's own.
    /// </summary>
    public class JSONConfig
    {
        private static readonly byte[] cipherKey = LibraryKey("cipher");
        private static readonly byte[] macKey = LibraryKey("mac");

        /// <summary>The file's top object: the content, or the protected form of it.</summary>
        private JSONObject json;
        private string fileName;

        private static byte[] LibraryKey(string use)
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(Encoding.UTF8.GetBytes("VeldaNix.SmartReader.Config.JSONConfig " + use));
        }

        private static byte[] Mac(byte[] iv, byte[] data)
        {
            using (var hmac = new HMACSHA256(macKey))
            {
                hmac.TransformBlock(iv, 0, iv.Length, null, 0);
                hmac.TransformFinalBlock(data, 0, data.Length);
                return hmac.Hash;
            }
        }

        public bool Protected
        {
            get { return json.GetBool("protected"); }
        }

        /// <summary>
        /// The content, or null while the file is protected.
        /// </summary>
        public JSONObject Content
        {
            get { return Protected ? null : json; }
        }

        /// <summary>
        /// Loads a file; null (and an error in interaction) when it can't be read or is no JSON object.
        /// </summary>
        public static JSONConfig CreateFromFile(string fileName, ref Interaction interaction)
        {
            string text;
            try
            {
                text = File.ReadAllText(fileName);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                interaction = new Interaction(InteractionType.Error, string.Format("Failed to read the file \"{0}\": {1}", fileName, e.Message));
                return null;
            }

            JSONObject json = JSONObject.Parse(text);
            if (json == null)
            {
                interaction = new Interaction(InteractionType.Error, string.Format("The file \"{0}\" is not a JSON object", fileName));
                return null;
            }
            return new JSONConfig { json = json, fileName = fileName };
        }

        /// <summary>
        /// A plain configuration holding content; fileName (may be null) is where SaveToFile(null) writes.
        /// </summary>
        public static JSONConfig Create(JSONObject content, string fileName, out Interaction interaction)
        {
            interaction = null;
            return new JSONConfig { json = content, fileName = fileName };
        }

        /// <summary>
        /// Protects or unprotects the content in memory. Unprotect fails on a damaged file.
        /// </summary>
        public bool SetProtect(bool protect, ref Interaction interaction)
        {
            if (protect == Protected)
                return true;

            if (protect)
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = cipherKey;
                    aes.GenerateIV();
                    byte[] plain = Encoding.UTF8.GetBytes(json.ToString(false));
                    byte[] data;
                    using (ICryptoTransform encryptor = aes.CreateEncryptor())
                        data = encryptor.TransformFinalBlock(plain, 0, plain.Length);

                    json = new JSONObject();
                    json.SetBool("protected", true);
                    json.SetString("iv", Convert.ToBase64String(aes.IV));
                    json.SetString("data", Convert.ToBase64String(data));
                    json.SetString("mac", Convert.ToBase64String(Mac(aes.IV, data)));
                }
                return true;
            }

            JSONObject content = null;
            try
            {
                byte[] iv = Convert.FromBase64String(json.GetString("iv"));
                byte[] data = Convert.FromBase64String(json.GetString("data"));
                if (BinUtils.Equals(Convert.FromBase64String(json.GetString("mac")), Mac(iv, data)))
                {
                    using (Aes aes = Aes.Create())
                    using (ICryptoTransform decryptor = aes.CreateDecryptor(cipherKey, iv))
                        content = JSONObject.Parse(Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length)));
                }
            }
            catch (Exception e) when (e is ArgumentNullException || e is FormatException || e is CryptographicException)
            {
            }

            if (content == null)
            {
                interaction = new Interaction(InteractionType.Error, "The protected content is damaged");
                return false;
            }
            json = content;
            return true;
        }

        /// <summary>
        /// Writes the file (indented JSON); a null fileName rewrites the file it was loaded from.
        /// </summary>
        public bool SaveToFile(string fileName, ref Interaction interaction)
        {
            fileName = fileName ?? this.fileName;
            if (fileName == null)
            {
                interaction = new Interaction(InteractionType.Error, "No file name to write to");
                return false;
            }
            try
            {
                File.WriteAllText(fileName, json.ToString() + Environment.NewLine);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                interaction = new Interaction(InteractionType.Error, string.Format("Failed to write the file \"{0}\": {1}", fileName, e.Message));
                return false;
            }
            this.fileName = fileName;
            return true;
        }
    }
}
