using System;
using System.Security.Cryptography;
using System.Text;

namespace UiPath.Studio.Shared.Utilities
{
    internal static class HashUtils
    {
        /// <summary>
        /// SHA-256 of the text's UTF-8 bytes, Base64 encoded.
        /// </summary>
        public static string ComputeSHA256HashBase64Encoded(string text)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        /// <summary>
        /// SHA-256 of the text's UTF-8 bytes, as lower-case hexadecimal (safe in file names).
        /// </summary>
        public static string ComputeSHA256Hash(string text)
        {
            using (var sha = SHA256.Create())
            {
                var hash = new StringBuilder();
                foreach (var b in sha.ComputeHash(Encoding.UTF8.GetBytes(text)))
                {
                    hash.Append(b.ToString("x2"));
                }

                return hash.ToString();
            }
        }
    }
}
