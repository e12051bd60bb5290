using System;
using System.Security.Cryptography;
using System.Text;

namespace Weldefen.CoolendarCommonApi.Security
{
    /// <summary>
    /// RSA encryption of short texts (passwords) with the default CSP (PKCS#1 v1.5 padding). The
    /// public key travels as a Base64 CSP key blob; the encrypted text is Base64 of UTF-8.
    /// </summary>
    public class RsaStringEncrypter
    {
        readonly RSACryptoServiceProvider rsa;

        /// <summary>
        /// Makes a new key pair.
        /// </summary>
        public RsaStringEncrypter()
        {
            rsa = new RSACryptoServiceProvider();
        }

        /// <summary>
        /// Uses a public key given by ExportPublicKey; such an instance can only encrypt.
        /// </summary>
        public RsaStringEncrypter(string publicKey)
        {
            if (publicKey == null) { throw new ArgumentNullException("publicKey"); }
            rsa = new RSACryptoServiceProvider();
            rsa.ImportCspBlob(Convert.FromBase64String(publicKey));
        }

        /// <summary>
        /// Uses a key pair given by ExportPrivateKey.
        /// </summary>
        public RsaStringEncrypter(RSAParameters privateKey)
        {
            rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(privateKey);
        }

        public string ExportPublicKey()
        {
            return Convert.ToBase64String(rsa.ExportCspBlob(false));
        }

        public RSAParameters ExportPrivateKey()
        {
            return rsa.ExportParameters(true);
        }

        public string Encrypt(string value)
        {
            if (value == null) { throw new ArgumentNullException("value"); }
            return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(value), false));
        }

        /// <exception cref="CryptographicException">The text was not encrypted with this key pair.</exception>
        public string Decrypt(string value)
        {
            if (value == null) { throw new ArgumentNullException("value"); }
            return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(value), false));
        }
    }
}
