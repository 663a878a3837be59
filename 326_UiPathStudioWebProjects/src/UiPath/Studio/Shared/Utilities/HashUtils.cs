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
    }
}
