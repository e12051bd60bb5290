using System;
using System.Security.Cryptography;

namespace Weldefen.CoolendarCommonApi.Security
{
    public static class Salt
    {
        /// <summary>
        /// A random Base64 text of 16 characters; it never holds a tab, so it can lead a
        /// tab-separated record.
        /// </summary>
        public static string Create()
        {
            var bytes = new byte[12];
            using (var random = new RNGCryptoServiceProvider()) { random.GetBytes(bytes); }
            return Convert.ToBase64String(bytes);
        }
    }
}
