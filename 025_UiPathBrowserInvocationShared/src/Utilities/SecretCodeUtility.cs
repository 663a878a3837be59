/*
 * Issues and checks short-lived codes. A code is a fixed identifier and the local issue time in
 * round-trip format, joined by '~' and encrypted with machine scope. A code is valid only if it
 * decrypts on this machine, its identifier matches, and it is under 60 seconds old. Any parse or
 * decryption failure is logged and treated as invalid.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace UiPath.BrowserInvocation.Shared.Utilities
{
    public static class SecretCodeUtility
    {
        private const string format = "O";

        public static string GetSecretCode()
        {
            var codeGuid = "94C036FC-65AE-41B7-9716-1A5812743364";
            var data = $"{codeGuid}~{DateTime.Now.ToString(format)}";
            return CryptographyUtility.Encrypt(data, DataProtectionScope.LocalMachine);
        }

        public static bool IsValidSecretCode(string code)
        {
            bool isValid = false;

            try
            {
                var codeGuid = "94C036FC-65AE-41B7-9716-1A5812743364";

                var plainText = CryptographyUtility.Decrypt(code, DataProtectionScope.LocalMachine);

                var codeValues = plainText.Split('~');

                var codeIssuedDate = DateTime.ParseExact(codeValues[1], format, CultureInfo.InvariantCulture);
                isValid = DateTime.Now.Subtract(codeIssuedDate).TotalSeconds < 60 && string.Equals(codeGuid, codeValues[0]);
            }
            catch (Exception e)
            {
                Log.Error(typeof(SecretCodeUtility), e, "Code invalid");
            }

            return isValid;
        }
    }
}
