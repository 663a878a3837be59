/*
 * Encrypts and decrypts strings with Windows DPAPI, exchanging Base64 text, and adds fixed extra
 * entropy to both calls. Encrypt turns the string into ASCII bytes, protects them and
 * Base64-encodes the result; Decrypt reverses each step. Both return an empty string for null or
 * empty input and on any failure, which is logged, so callers cannot tell a failure from empty
 * data. Encrypt and Decrypt must use the same scope.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace UiPath.BrowserInvocation.Shared.Utilities
{
    /// <summary>
    /// Encryption/Decryption utility. Depends on machine key. If encrypted in machine a - can't be decrypted in machine b
    /// </summary>
    public static class CryptographyUtility
    {
        /// <summary>
        /// Must stay the same for every Encrypt and Decrypt, or text encrypted earlier no longer
        /// decrypts.
        /// </summary>
        private static readonly byte[] _additionalEntropy = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };

        /// <summary>
        /// Encrypt
        /// </summary>
        /// <param name="data"></param>
        /// <param name="protectionScope"></param>
        /// <returns></returns>
        public static string Encrypt(string data, DataProtectionScope protectionScope = DataProtectionScope.CurrentUser)
        {
            var encryptedData = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(data))
                {
                    // ASCII turns each non-ASCII character into '?', so "José" decrypts as "Jos?".
                    var dataBytes = Encoding.ASCII.GetBytes(data);
                    var encryptedBytes = ProtectedData.Protect(dataBytes, _additionalEntropy, protectionScope);

                    encryptedData = Convert.ToBase64String(encryptedBytes);
                }
            }
            catch (Exception e)
            {
                Log.Error(typeof(CryptographyUtility), e, "Method:" + MethodBase.GetCurrentMethod().Name);
            }

            return encryptedData;
        }

        /// <summary>
        /// Decrypt
        /// </summary>
        /// <param name="data"></param>
        /// <param name="protectionScope"></param>
        /// <returns></returns>
        public static string Decrypt(string data, DataProtectionScope protectionScope = DataProtectionScope.CurrentUser)
        {
            var decryptedData = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(data))
                {
                    // Input that is not Base64 throws FormatException here, which ends in the
                    // catch with an empty result.
                    var dataInBytes = Convert.FromBase64String(data);
                    var decryptedBytes = ProtectedData.Unprotect(dataInBytes, _additionalEntropy, protectionScope);

                    decryptedData = Encoding.ASCII.GetString(decryptedBytes);
                }
            }
            catch (Exception e)
            {
                Log.Error(typeof(CryptographyUtility), e, "Method:" + MethodBase.GetCurrentMethod().Name);
            }

            return decryptedData;
        }

        /// <summary>
        /// Machine scope lets any account of this machine decrypt (a service reading what a user's
        /// process wrote); otherwise only the current user can.
        /// </summary>
        public static string Encrypt(string data, bool machineScope) =>
            Encrypt(data, machineScope ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser);

        /// <summary>
        /// Decrypt counterpart of the bool overload; the flag must match the one used to encrypt.
        /// </summary>
        public static string Decrypt(string data, bool machineScope) =>
            Decrypt(data, machineScope ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser);
    }
}
