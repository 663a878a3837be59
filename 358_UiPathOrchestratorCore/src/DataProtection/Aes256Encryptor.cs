using System;
using System.Security.Cryptography;
using System.Text;

namespace UiPath.Orchestrator.Core.DataProtection
{
    /// <summary>
    /// AES-256 (CBC, PKCS7) protection of a text under a 32-byte key; the protected form is the
    /// base64 of a fresh IV followed by the cipher text.
    /// </summary>
    public static class Aes256Encryptor
    {
        public static string Protect(string plainText, byte[] key)
        {
            using var aes = Aes.Create();
            aes.Key = key;
            aes.GenerateIV();
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
            var result = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(result, 0);
            cipher.CopyTo(result, aes.IV.Length);
            return Convert.ToBase64String(result);
        }

        public static string Unprotect(string protectedText, byte[] key)
        {
            var data = Convert.FromBase64String(protectedText);
            using var aes = Aes.Create();
            aes.Key = key;
            var iv = data.AsSpan(0, aes.BlockSize / 8).ToArray();
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(iv.Length), iv));
        }
    }
}
