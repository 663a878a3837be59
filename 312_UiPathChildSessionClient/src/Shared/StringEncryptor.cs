using System;
using System.Security.Cryptography;
using System.Text;

namespace UiPath.Shared
{
    /// <summary>
    /// Protects short secrets kept in the user's settings: encrypted for the current user
    /// (ProtectedData), as base64 text.
    /// </summary>
    public static class StringEncryptor
    {
        public static string Encrypt(string text) =>
            text == null ? null : Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser));

        public static string Decrypt(string encrypted) =>
            encrypted == null ? null : Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(encrypted), null, DataProtectionScope.CurrentUser));
    }
}
