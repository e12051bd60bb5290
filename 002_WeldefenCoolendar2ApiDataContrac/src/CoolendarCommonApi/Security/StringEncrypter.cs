using System;
using System.Security.Cryptography;
using System.Text;

namespace Weldefen.CoolendarCommonApi.Security
{
    /// <summary>
    /// AES encryption of texts under a key and an IV given as any strings (the server keeps GUID
    /// strings): the key is the SHA-256 of the key text and the IV the MD5 of the IV text. The
    /// encrypted text is Base64 of UTF-8.
    /// </summary>
    public class StringEncrypter
    {
        readonly byte[] key;
        readonly byte[] iv;

        public StringEncrypter(string key, string iv)
        {
            if (key == null) { throw new ArgumentNullException("key"); }
            if (iv == null) { throw new ArgumentNullException("iv"); }
            using (var sha = SHA256.Create()) { this.key = sha.ComputeHash(Encoding.UTF8.GetBytes(key)); }
            using (var md5 = MD5.Create()) { this.iv = md5.ComputeHash(Encoding.UTF8.GetBytes(iv)); }
        }

        public string Encrypt(string value)
        {
            if (value == null) { throw new ArgumentNullException("value"); }
            return Convert.ToBase64String(Transform(Encoding.UTF8.GetBytes(value), true));
        }

        /// <exception cref="CryptographicException">The text was not encrypted with this key and IV.</exception>
        public string Decrypt(string value)
        {
            if (value == null) { throw new ArgumentNullException("value"); }
            return Encoding.UTF8.GetString(Transform(Convert.FromBase64String(value), false));
        }

        byte[] Transform(byte[] data, bool encrypt)
        {
            using (var aes = new RijndaelManaged { Key = key, IV = iv })
            using (var transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
            {
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }
}
