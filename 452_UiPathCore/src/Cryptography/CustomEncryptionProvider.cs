/*
 * Encrypts and decrypts strings with AES using a 256-bit key size and 128-bit blocks, and returns
 * or accepts Base64 text. Both directions decode the key from the EncryptionKey app setting and
 * the IV from the same constant. Text protected here can therefore only be read back with the same
 * configured key. Protect writes the text through a StreamWriter into a CryptoStream, and
 * Unprotect reads it back through a StreamReader. Both use UTF-8 by default, so the two sides
 * agree on the text encoding.
 */
using System;
using UiPath.Core.Interfaces.Cryptography;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Configuration;

namespace UiPath.Core.Cryptography
{
    public class CustomEncryptionProvider : IEncryptionProvider
    {
        #region Constants

        const int ENCRYPTION_BLOCK_SIZE = 128;
        const int ENCRYPTION_KEY_SIZE = 256;
        const string ENCRYPTION_KEY_CFGKEY = "EncryptionKey";
        const string EncodedIV = "wHse3OcekUipffqVzIeQcg==";

        #endregion

        #region IEncryptionProvider

        public string Protect(string plainText)
        {
            try
            {
                // AesCryptoServiceProvider defaults to CBC mode with PKCS7 padding, so the
                // ciphertext length is always a multiple of 16 bytes.
                using (AesCryptoServiceProvider encryptor = new AesCryptoServiceProvider())
                {
                    byte[] KEY, IV;
                    GetKeyIVFromConfiguration(out KEY, out IV);

                    encryptor.BlockSize = ENCRYPTION_BLOCK_SIZE;
                    encryptor.KeySize = ENCRYPTION_KEY_SIZE;

                    // The key passed here sets the key actually used, so it must decode to 16, 24
                    // or 32 bytes or this call throws.
                    ICryptoTransform encryptTransform = encryptor.CreateEncryptor(KEY, IV);

                    var raw = Encoding.Unicode.GetBytes(plainText);

                    byte[] encryptedBytes = null;
                    using (MemoryStream encryptStream = new MemoryStream())
                    {
                        using (CryptoStream encrypt = new CryptoStream(encryptStream, encryptTransform, CryptoStreamMode.Write))
                        {
                            using (StreamWriter plainTextStream = new StreamWriter(encrypt))
                            {
                                // "abc" is 3 UTF-8 bytes. Padding makes that one 16-byte block,
                                // which becomes 24 Base64 characters.
                                plainTextStream.Write(plainText);
                            }
                        }
                        // The array is read only after the CryptoStream is disposed, because
                        // disposing it writes the final padded block. ToArray still works on the
                        // closed MemoryStream.
                        encryptedBytes = encryptStream.ToArray();
                    }
                    return Convert.ToBase64String(encryptedBytes);
                }
            }
            catch { throw; }
            return string.Empty;
        }

        public string Unprotect(string encryptedText)
        {
            try
            {
                using (AesCryptoServiceProvider encryptor = new AesCryptoServiceProvider())
                {
                    byte[] KEY, IV;

                    GetKeyIVFromConfiguration(out KEY, out IV);

                    encryptor.BlockSize = ENCRYPTION_BLOCK_SIZE;
                    encryptor.KeySize = ENCRYPTION_KEY_SIZE;

                    ICryptoTransform decryptTransform = encryptor.CreateDecryptor(KEY, IV);

                    // Input that is not valid Base64 throws FormatException here. A wrong key or
                    // damaged data usually fails later, at the padding check while reading.
                    using (MemoryStream decryptStream = new MemoryStream(Convert.FromBase64String(encryptedText)))
                    {
                        using (CryptoStream decrypt = new CryptoStream(decryptStream, decryptTransform, CryptoStreamMode.Read))
                        {
                            using (StreamReader encryptedStream = new StreamReader(decrypt))
                            {
                                return encryptedStream.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch
            { throw; }
            return string.Empty;
        }

        #endregion

        #region Helper methods

        private void GetKeyIVFromConfiguration(out byte[] key, out byte[] IV)
        {
            // The IV and key are decoded again on every call, so a changed app setting takes
            // effect on the next Protect or Unprotect.
            IV = Convert.FromBase64String(EncodedIV);
            string KEY = ConfigurationManager.AppSettings[ENCRYPTION_KEY_CFGKEY];
            // A missing or empty setting throws ArgumentNullException with the parameter name
            // "Key".
            if (KEY == null || KEY.Length <= 0)
            {
                throw new ArgumentNullException("Key");
            }

            key = Convert.FromBase64String(KEY);
            // A value made only of whitespace decodes to an empty array, so it is rejected here
            // with the same exception.
            if (key == null || key.Length == 0)
            {
                throw new ArgumentNullException("Key");
            }
        }

        #endregion
    }
}
