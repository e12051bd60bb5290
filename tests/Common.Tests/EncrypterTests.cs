/*
 * Checks the two string encrypters. With RsaStringEncrypter, text encrypted using an exported
 * public key can be read only through the matching exported private key. With StringEncrypter,
 * text round trips under one key and IV, while a fresh salt makes two encryptions of otherwise
 * equal text differ.
 */
using System;
using System.Security.Cryptography;
using Weldefen.CoolendarCommonApi.Security;
using Xunit;

namespace Common.Tests
{
    public class EncrypterTests
    {
        [Fact]
        public void RsaTextEncryptedWithThePublicKeyIsReadWithThePrivateKey()
        {
            var server = new RsaStringEncrypter();
            // The client side is built from the server's public key alone.
            var client = new RsaStringEncrypter(server.ExportPublicKey());
            var encrypted = client.Encrypt("pässwörd 1234");

            Assert.NotEqual("pässwörd 1234", encrypted);
            Assert.Equal("pässwörd 1234", new RsaStringEncrypter(server.ExportPrivateKey()).Decrypt(encrypted));
            // Another key pair never reads the text back; it mostly throws on the padding.
            string misread = null;
            // Only CryptographicException is caught. If a foreign key does decrypt, the result
            // must still differ from the original text.
            try { misread = new RsaStringEncrypter().Decrypt(encrypted); } catch (CryptographicException) { }
            Assert.NotEqual("pässwörd 1234", misread);
        }

        [Fact]
        public void StringEncrypterRoundTripsUnderTheSameKeyAndIv()
        {
            string key = Guid.NewGuid().ToString(), iv = Guid.NewGuid().ToString();
            // The text is a salt followed by five tab-separated fields.
            var text = Salt.Create() + "\t1\t42\t127.0.0.1\tTrue\t20240301120000";
            var encrypted = new StringEncrypter(key, iv).Encrypt(text);

            Assert.Equal(text, new StringEncrypter(key, iv).Decrypt(encrypted));
            // All six tab-separated fields survive decryption.
            Assert.Equal(6, new StringEncrypter(key, iv).Decrypt(encrypted).Split('\t').Length);
            // A new salt alone changes the ciphertext, even with the same key and IV.
            Assert.NotEqual(encrypted, new StringEncrypter(key, iv).Encrypt(Salt.Create() + "\t1\t42\t127.0.0.1\tTrue\t20240301120000"));
        }
    }
}
