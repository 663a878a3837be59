/*
 * Signs byte arrays with an RSA key kept in a named key container and checks such signatures, both
 * over SHA-256, with the signature carried as a Base64 string. RSAKeyStorage opens the container
 * on every call and creates a 2048-bit key there when none exists yet, so signing and verifying
 * against the same container name use the same persisted key. Each call disposes its provider
 * afterwards. Cryptographic failures come back as null or false rather than as exceptions.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;

namespace UiPath.Studio.Governance.Services.FileSignatureVerifier
{
    public class FileSignatureChecker : IFileSignatureChecker
    {
        /// <summary>
        /// Returns null instead of throwing when the container cannot be opened or signing fails
        /// with a CryptographicException; the error is only written to the trace.
        /// </summary>
        public string HashAndSignBytes(byte[] dataToSign, string rsaKeyStorageName)
        {
            RSACryptoServiceProvider rsaProv = null;
            try
            {
                rsaProv = RSAKeyStorage.GetServiceProviderFromKeyContainer(rsaKeyStorageName);
                var signature = rsaProv.SignData(dataToSign, SHA256.Create());
                return GetSignatureAsString(signature);
            }
            catch (CryptographicException e)
            {
                Trace.TraceError(e.ToString());
            }
            finally
            {
                rsaProv?.Dispose();
            }
            return null;
        }

        /// <summary>
        /// A signedData that is not valid Base64 throws FormatException, which the handler here
        /// does not catch, so it reaches the caller.
        /// </summary>
        public bool VerifySignedHash(byte[] dataToVerify, string signedData, string rsaKeyStorageName)
        {
            RSACryptoServiceProvider rsaProv = null;
            try
            {
                rsaProv = RSAKeyStorage.GetServiceProviderFromKeyContainer(rsaKeyStorageName);
                var signatureToVerify = GetByteArrayFromSignature(signedData);
                return rsaProv.VerifyData(dataToVerify, SHA256.Create(), signatureToVerify);
            }
            catch (CryptographicException e)
            {
                Trace.TraceError(e.ToString());
            }
            finally
            {
                rsaProv?.Dispose();
            }
            return false;
        }

        private static string GetSignatureAsString(byte[] signature)
        {
            return Convert.ToBase64String(signature);
        }
        private static byte[] GetByteArrayFromSignature(string signature)
        {
            return Convert.FromBase64String(signature);
        }
    }


    internal static class RSAKeyStorage
    {
        private const int DwKeySize = 2048;

        public static RSACryptoServiceProvider GetServiceProviderFromKeyContainer(string containerName)
        {
            var cp = new CspParameters()
            {
                KeyContainerName = containerName,
            };

            // Opening a container that already holds a key reuses that key; otherwise a new key is
            // generated and persisted under containerName.
            return new RSACryptoServiceProvider(DwKeySize, cp);
        }

        public static void DeleteKeyFromContainer(string containerName)
        {
            var cp = new CspParameters()
            {
                KeyContainerName = containerName
            };

            // Turning persistence off and then calling Clear removes the key from the container,
            // so the next open under this name creates a new key and earlier signatures no longer
            // verify.
            var rsa = new RSACryptoServiceProvider(DwKeySize, cp)
            {
                PersistKeyInCsp = false
            };

            rsa.Clear();
        }
    }
}
