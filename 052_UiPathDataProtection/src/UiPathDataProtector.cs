using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace UiPath.DataProtection
{
    /// <summary>
    /// This is used to encrypt/decrypt regular database fields/values
    /// </summary>
    public class UiPathDataProtector : IUiPathDataProtector
    {
        private const int IVSizeInBytes = 16;
        private readonly byte[] _encryptionKey;
        public UiPathDataProtector(byte[] encryptionKey)
        {
            _encryptionKey = encryptionKey;
        }

        /// <summary>
        /// Output is Base64 of a 16-byte random IV followed by the ciphertext, so encrypting the
        /// same text twice gives different results.
        /// </summary>
        public string Protect(string plainText)
        {
            var iv = GetNewRandomIV();
            using var csp = EncryptionService.GetEncryptionService();
            var encryptor = csp.CreateEncryptor(_encryptionKey, iv);
            byte[] encryptedText;
            using (var ms = new MemoryStream())
            {
                // Disposing the writer and crypto stream flushes the final padded block; the
                // buffer is read only after that.
                using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                using (var sw = new StreamWriter(cs))
                {
                    sw.Write(plainText);
                }

                encryptedText = ms.ToArray();
            }

            // The first bytes in the ciphertext are actually the IV, so copy it into the same array as the ciphertext.
            // IV is not key. Both IV and ciphertext are required for doing the decryption.
            // IV is stored along with the cipher text 
            var result = iv.Concat(encryptedText).ToArray();
            return Convert.ToBase64String(result);
        }

        public string Unprotect(string encryptedText)
        {
            // The empty string is rejected as well as null.
            if (string.IsNullOrEmpty(encryptedText)) throw new ArgumentNullException(nameof(encryptedText));

            // Throws FormatException for non-Base64 input; a wrong key or corrupted data throws a
            // CryptographicException during the read.
            var encryptedTextAsByteArray = Convert.FromBase64String(encryptedText);

            // The original ciphertext in buffer is preceded by the IV,
            // so I extract those first bytes into a separate byte array.
            var iv = encryptedTextAsByteArray.Take(IVSizeInBytes).ToArray();
            // Then I copy the array the decrypt method is expecting.
            var encryptedTextWithoutIV = encryptedTextAsByteArray.Skip(IVSizeInBytes).ToArray();

            using var csp = EncryptionService.GetEncryptionService();
            // Do the decryption
            var decryptor = csp.CreateDecryptor(_encryptionKey, iv);
            using var ms = new MemoryStream(encryptedTextWithoutIV);
            using var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
            using var sr = new StreamReader(cs);
            return sr.ReadToEnd();
        }

        private static byte[] GetNewRandomIV()
        {
            using RNGCryptoServiceProvider rnd = new RNGCryptoServiceProvider();
            var buffer = new byte[IVSizeInBytes];
            rnd.GetBytes(buffer);
            return buffer;
        }
    }

}
