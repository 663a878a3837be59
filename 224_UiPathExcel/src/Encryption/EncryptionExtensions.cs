/*
 * Translates the schema's algorithm enums into .NET cryptography objects and converts between the
 * schema's chaining values and CipherMode. Each method is a single switch in which aliases share
 * one provider, and any value without a case throws NotSupportedException. Returned providers are
 * new instances that the caller must dispose, as GetDefault does with using.
 */
using System;
using System.Security.Cryptography;
using UiPath.Excel.XmlSchemas;

namespace UiPath.Excel.Encryption
{
    internal static class EncryptionExtensions
    {
        /// <summary>
        /// SHA1 and SHA_1 both yield SHA-1; SHA512 gives a HashSize of 512 bits.
        /// </summary>
        public static HashAlgorithm GetHashingProvider(this HashAlgorithms hashAlgorithm)
        {
            switch (hashAlgorithm)
            {
                case HashAlgorithms.SHA1:
                case HashAlgorithms.SHA_1:
                    return SHA1.Create();
                case HashAlgorithms.SHA256:
                    return SHA256.Create();
                case HashAlgorithms.SHA384:
                    return SHA384.Create();
                case HashAlgorithms.SHA512:
                    return SHA512.Create();
                case HashAlgorithms.MD5:
                    return MD5.Create();
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Keyed counterpart of GetHashingProvider with the same cases; each HMAC starts with a
        /// random key until the caller sets Key.
        /// </summary>
        public static HMAC GetHmacProvider(this HashAlgorithms hashAlgorithm)
        {
            switch (hashAlgorithm)
            {
                case HashAlgorithms.SHA1:
                case HashAlgorithms.SHA_1:
                    return new HMACSHA1();
                case HashAlgorithms.SHA256:
                    return new HMACSHA256();
                case HashAlgorithms.SHA384:
                    return new HMACSHA384();
                case HashAlgorithms.SHA512:
                    return new HMACSHA512();
                case HashAlgorithms.MD5:
                    return new HMACMD5();
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// AES maps to RijndaelManaged, whose default 128-bit block keeps it AES-compatible; TDES
        /// and TDES_112 share one provider.
        /// </summary>
        public static SymmetricAlgorithm GetEncryptionProvider(this CipherAlgorithm cipherAlgorithm)
        {
            switch (cipherAlgorithm)
            {
                case CipherAlgorithm.AES:
                    return new RijndaelManaged();
#pragma warning disable CA1416 // Supported only on Windows
                case CipherAlgorithm.RC2:
                    return new RC2CryptoServiceProvider();
                case CipherAlgorithm.DES:
                    return new DESCryptoServiceProvider();
#pragma warning restore CA1416
                case CipherAlgorithm.TDES:
                case CipherAlgorithm.TDES_112:
#pragma warning disable CA1416 // Supported only on Windows
                    return new TripleDESCryptoServiceProvider();
#pragma warning restore CA1416
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Only CBC and CFB are supported in either direction, and GetCipherChaining is the exact
        /// inverse, so CBC round-trips while ECB or CTS throw.
        /// </summary>
        public static CipherMode GetCipherMode(this CipherChaining cipherChaining)
        {
            switch (cipherChaining)
            {
                case CipherChaining.CBC:
                    return CipherMode.CBC;
                case CipherChaining.CFB:
                    return CipherMode.CFB;
                default:
                    throw new NotSupportedException();
            }
        }

        public static CipherChaining GetCipherChaining(this CipherMode cipherMode)
        {
            switch (cipherMode)
            {
                case CipherMode.CBC:
                    return CipherChaining.CBC;
                case CipherMode.CFB:
                    return CipherChaining.CFB;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
