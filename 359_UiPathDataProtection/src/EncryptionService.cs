/*
 * Builds AES providers with 128-bit blocks and 256-bit keys. Each call returns a new instance,
 * which the caller must dispose, holding its own random key until one is assigned.
 */
using System.Security.Cryptography;

namespace UiPath.DataProtection
{
    /// <summary>
    /// Gets the platform encryption service.
    /// </summary>
    public static class EncryptionService
    {
        public const int EncryptionBlockSize = 128;
        public const int EncryptionKeySize = 256;

        public static AesCryptoServiceProvider GetEncryptionService()
        {
            return new AesCryptoServiceProvider
            {
                BlockSize = EncryptionBlockSize,
                KeySize = EncryptionKeySize
            };
        }
    }
}
