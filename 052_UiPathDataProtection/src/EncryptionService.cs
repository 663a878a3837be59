using System.Security.Cryptography;

namespace UiPath.DataProtection
{
    /// <summary>
    /// Ensures that the same block and key size will be used everywhere
    /// </summary>
    public static class EncryptionService
    {
        /// <summary>
        /// 128-bit block, so the IV is 16 bytes, which matches IVSizeInBytes in
        /// UiPathDataProtector.
        /// </summary>
        public const int EncryptionBlockSize = 128; // size of encryption block used
        public const int EncryptionKeySize = 256; // size of encryption key used

        /// <summary>
        /// Each call returns a new disposable instance with a freshly generated random key.
        /// </summary>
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
