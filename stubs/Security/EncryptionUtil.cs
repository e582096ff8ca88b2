// Stand-in for the utility that encrypts the credentials the tools send to a cache server: AES
// with a fixed key, a fresh IV in front of each cipher text.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Alachisoft.NCache.Common
{
    /// <summary>
    /// Reversible encryption of credentials.
    /// </summary>
    public static class EncryptionUtil
    {
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("cache stand-in credentials key"));

        /// <summary>
        /// Encrypts the text; null stays null.
        /// </summary>
        public static byte[] Encrypt(string text)
        {
            if (text == null)
            {
                return null;
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                byte[] iv = RandomNumberGenerator.GetBytes(16);
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv);
                byte[] result = new byte[iv.Length + cipher.Length];
                iv.CopyTo(result, 0);
                cipher.CopyTo(result, iv.Length);
                return result;
            }
        }

        /// <summary>
        /// Decrypts what Encrypt returned; null stays null.
        /// </summary>
        public static string Decrypt(byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, 16, data.Length - 16), new ReadOnlySpan<byte>(data, 0, 16));
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
