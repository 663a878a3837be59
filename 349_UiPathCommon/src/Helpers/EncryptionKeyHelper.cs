using System;
using System.Linq;
using System.Security.Cryptography;

namespace UiPath.Common.Helpers
{
    /// <summary>
    /// Random keys for a web application's settings: the application's base64 encryption key and
    /// the hexadecimal decryption and validation keys of its machine key.
    /// </summary>
    public static class EncryptionKeyHelper
    {
        public enum SymetricAlgoritmType
        {
            Aes,
            TripleDES,
            DES
        }

        public enum HmacAlgorithmType
        {
            HMACSHA256,
            HMACSHA384,
            HMACSHA512
        }

        private const int EncryptionKeyBytes = 32;

        public static string GetRandomEncryptionKey() => Convert.ToBase64String(GetRandomBytes(EncryptionKeyBytes));

        public static string GenerateMachineDecryptionKey(SymetricAlgoritmType algorithm)
        {
            switch (algorithm)
            {
                case SymetricAlgoritmType.Aes:
                    return ToHex(GetRandomBytes(32));
                case SymetricAlgoritmType.TripleDES:
                    return ToHex(GetRandomBytes(24));
                case SymetricAlgoritmType.DES:
                    return ToHex(GetRandomBytes(8));
                default:
                    throw new ArgumentOutOfRangeException(nameof(algorithm));
            }
        }

        public static string GenerateMachineValidationKey(HmacAlgorithmType algorithm)
        {
            switch (algorithm)
            {
                case HmacAlgorithmType.HMACSHA256:
                    return ToHex(GetRandomBytes(64));
                case HmacAlgorithmType.HMACSHA384:
                case HmacAlgorithmType.HMACSHA512:
                    return ToHex(GetRandomBytes(128));
                default:
                    throw new ArgumentOutOfRangeException(nameof(algorithm));
            }
        }

        private static byte[] GetRandomBytes(int count)
        {
            var bytes = new byte[count];
            using (var generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(bytes);
            }

            return bytes;
        }

        private static string ToHex(byte[] bytes) => string.Concat(bytes.Select(b => b.ToString("X2")));
    }
}
