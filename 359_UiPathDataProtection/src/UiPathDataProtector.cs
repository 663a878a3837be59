/*
 * Encrypts and decrypts strings with AES using the key given at construction. Protect writes the
 * text as UTF-8 through a CryptoStream, puts a new random 16-byte IV in front of the ciphertext
 * and Base64-encodes the whole. Unprotect reverses this by taking the first 16 decoded bytes as
 * the IV and decrypting the rest. For example, five ASCII characters pad to one 16-byte block,
 * plus the IV gives 32 bytes, which is 44 Base64 characters.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace UiPath.DataProtection
{
    /// <summary>
    /// Default implementation of <see cref="IUiPathDataProtector"/>.
    /// </summary>
    public class UiPathDataProtector : IUiPathDataProtector
    {
        /// <summary>
        /// 16 bytes equals the 128-bit block size from EncryptionService, which is the IV length
        /// AES requires.
        /// </summary>
        private const int IVSizeInBytes = 16;

        private readonly byte[] _encryptionKey;

        public UiPathDataProtector(byte[] encryptionKey)
        {
            _encryptionKey = encryptionKey;
        }

        public string Protect(string plainText)
        {
            var initializationVector = GetNewRandomIV();

            using (var rijndael = EncryptionService.GetEncryptionService())
            {
                var encryptor = rijndael.CreateEncryptor(_encryptionKey, initializationVector);
                byte[] encryptedBytes;

                using (var mem = new MemoryStream())
                {
                    // Disposing the CryptoStream writes the final padded block, so the buffer is
                    // read only after this block ends.
                    using (var cs = new CryptoStream(mem, encryptor, CryptoStreamMode.Write))
                    {
                        using (var sw = new StreamWriter(cs))
                        {
                            sw.Write(plainText);
                        }
                    }

                    // ToArray still works after the CryptoStream has closed the MemoryStream.
                    encryptedBytes = mem.ToArray();
                }

                // The layout is IV first, then ciphertext; Unprotect depends on this exact order.
                return Convert.ToBase64String(initializationVector.Concat(encryptedBytes).ToArray());
            }
        }

        public string Unprotect(string encryptedText)
        {
            if (string.IsNullOrEmpty(encryptedText))
            {
                // Empty input is rejected with the same exception as null.
                throw new ArgumentNullException(nameof(encryptedText));
            }

            // Parse the encrypted payload into the Initialization Vector and Cipher Text parts.
            var encryptedBytes = Convert.FromBase64String(encryptedText);
            var iv = encryptedBytes.Take(IVSizeInBytes).ToArray();
            var cipherText = encryptedBytes.Skip(IVSizeInBytes).ToArray();

            using (var rijndael = EncryptionService.GetEncryptionService())
            {
                var decryptor = rijndael.CreateDecryptor(_encryptionKey, iv);

                using (var mem = new MemoryStream(cipherText))
                {
                    using (var cs = new CryptoStream(mem, decryptor, CryptoStreamMode.Read))
                    {
                        using (var sr = new StreamReader(cs))
                        {
                            return sr.ReadToEnd();
                        }
                    }
                }
            }
        }

        private static byte[] GetNewRandomIV()
        {
            // A new random IV on every call makes the same plaintext produce different output each
            // time.
            using (var rand = new RNGCryptoServiceProvider())
            {
                var randomIv = new byte[IVSizeInBytes];

                rand.GetBytes(randomIv);

                return randomIv;
            }
        }
    }
}
