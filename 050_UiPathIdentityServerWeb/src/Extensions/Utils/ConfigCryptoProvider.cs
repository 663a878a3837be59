/*
 * Loads a certificate and uses it for configuration secrets. RSA wraps and unwraps a symmetric
 * key, and AES protects strings under that key. The constructor takes the certificate from store
 * settings if present, else from file settings. When a thumbprint is configured, the chosen
 * certificate must match it. DecryptKey needs the private key and EncryptKey only the public key.
 * The pairs round-trip: EncryptKey output feeds DecryptKey, and SymmetricEncrypt output feeds
 * SymmetricDecrypt under the same key.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using IdentityServer4.Configuration;
using IdentityModel;
using UiPath.IdentityServer.Application.Settings;

namespace UiPath.IdentityServer.Web.Extensions.Utils
{
    public class ConfigCryptoProvider
    {
        private readonly ILogger _logger;
        private readonly SigningCredentialSettings _signingCredential;
        private readonly ConfigEncryptionSettings _configEncryptionSettings;
        private readonly X509Certificate2 _certificate;

        public string Thumbprint { get; set; }

        public ConfigCryptoProvider(ILogger logger, SigningCredentialSettings signingCredential, ConfigEncryptionSettings configEncryptionSettings)
        {
            _logger = logger;
            _signingCredential = signingCredential;
            _configEncryptionSettings = configEncryptionSettings;
            // Loading runs in the constructor, so a missing or mismatched certificate makes
            // construction throw.
            _certificate = LoadCertInAppSettings();
        }

        private X509Certificate2 LoadCertInAppSettings()
        {
            X509Certificate2 signingCertificate = GetSigningCredential(_signingCredential);
            if (signingCertificate == null)
                throw new InvalidOperationException("Could not load cert");

            Thumbprint = signingCertificate.Thumbprint;
            _logger.LogInformation("Successfully load cert, thumbprint", signingCertificate.Thumbprint);
            return signingCertificate;
        }

        private X509Certificate2 GetSigningCredential(SigningCredentialSettings settings)
        {
            // Store settings take precedence, file settings are used only without them, and having
            // neither is an error.
            if (settings.StoreLocation != null)
                return GetCertFromStoreCertificate(settings.StoreLocation);

            if (settings.FileLocation != null)
                return GetCertFromFileCertificate(settings.FileLocation);

            throw new InvalidOperationException("Signing credentails settings is invalid.");
        }

        private X509Certificate2 GetCertFromStoreCertificate(SigningCredentialStores storeLocation)
        {
            // Cert from store
            var signingSettings = storeLocation.SigningCredential;
            // A nested SigningCredential overrides the name, location and name type on the store
            // entry itself.
            var certFromStore =
                signingSettings is null
                    ? FindCertificate(storeLocation.Name, storeLocation.Location, storeLocation.NameType)
                    : FindCertificate(signingSettings.Name, signingSettings.Location, signingSettings.NameType);
            _logger.LogInformation("Found {num} certs from cert store", certFromStore.Count());

            // Without a thumbprint the first match is taken, or null if none was found, which
            // LoadCertInAppSettings turns into an exception.
            if (string.IsNullOrWhiteSpace(_configEncryptionSettings?.Thumbprint))
            {
                return certFromStore.FirstOrDefault();
            }

            // Thumbprints compare case-insensitively, so upper- or lower-case hex in settings both
            // match.
            var cert = certFromStore.FirstOrDefault(x =>
                x.Thumbprint.Equals(_configEncryptionSettings.Thumbprint, StringComparison.OrdinalIgnoreCase));
            if (cert == null)
            {
                throw new InvalidOperationException("Could not load cert with thumbprint:" +
                                                    _configEncryptionSettings.Thumbprint);
            }

            return cert;
        }

        private X509Certificate2 GetCertFromFileCertificate(SigningCredentialFiles settings)
        {
            var signingSettings = settings.SigningCredential;
            if (signingSettings == null)
            {
                throw new ArgumentException("Signing credential is missing.");
            }
                            
            _logger.LogInformation("Loading cert from {filename}", signingSettings.FilePath);

            // Opened with the configured password; a thumbprint check applies only when one is
            // configured.
            var cert = new X509Certificate2(signingSettings.FilePath, signingSettings.Password);
            if (!string.IsNullOrWhiteSpace(_configEncryptionSettings?.Thumbprint) &&
                !cert.Thumbprint.Equals(_configEncryptionSettings.Thumbprint, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("Could not load cert with thumbprint:" +
                                                    _configEncryptionSettings.Thumbprint);
            }

            return cert;
        }
        
        private IEnumerable<X509Certificate2> FindCertificate(string name, StoreLocation location, NameType nameType)
        {
            IEnumerable<X509Certificate2> certs = null;

            // Any location other than LocalMachine searches the CurrentUser personal store;
            // passing false does not limit results to valid certificates.
            if (location == StoreLocation.LocalMachine)
            {
                if (nameType == NameType.SubjectDistinguishedName)
                    certs = X509.LocalMachine.My.SubjectDistinguishedName.Find(name, false);
                else if (nameType == NameType.Thumbprint)
                    certs = X509.LocalMachine.My.Thumbprint.Find(name, false);
            }
            else
            {
                if (nameType == NameType.SubjectDistinguishedName)
                    certs = X509.CurrentUser.My.SubjectDistinguishedName.Find(name, false);
                else if (nameType == NameType.Thumbprint)
                    certs = X509.CurrentUser.My.Thumbprint.Find(name, false);
            }

            return certs;
        }

        /// <summary>
        /// Takes Base64 text, decrypts it with the private key and OAEP-SHA1 padding, and returns
        /// UTF-8 text, which LoadEncryptedAppSettings Base64-decodes again to get the AES key
        /// bytes.
        /// </summary>
        public string DecryptKey(string encryptedString)
        {
            var encryptedData = Convert.FromBase64String(encryptedString);
            using var rsa = _certificate.GetRSAPrivateKey();
            var decryptedData = rsa.Decrypt(encryptedData, RSAEncryptionPadding.OaepSHA1);
            
            return Encoding.UTF8.GetString(decryptedData);
        }

        /// <summary>
        /// Reverse of DecryptKey: UTF-8 bytes, public-key encryption with the same padding, Base64
        /// output. Pass an AES key in Base64 form so the decrypted text converts back to bytes.
        /// </summary>
        public string EncryptKey(string clearString)
        {
            var clearData = Encoding.UTF8.GetBytes(clearString);
            using var rsa = _certificate.GetRSAPublicKey();
            var encryptedData = rsa.Encrypt(clearData, RSAEncryptionPadding.OaepSHA1);
            return Convert.ToBase64String(encryptedData);
        }


        /// <summary>
        /// Generated AES Key
        /// </summary>
        public byte[] GenerateEncryptKey()
        {
            // 32 random bytes make a 256-bit key for the symmetric methods.
            var rngCsp = new RNGCryptoServiceProvider();
            byte[] fieldHashKey = new byte[32];
            rngCsp.GetBytes(fieldHashKey);
            return fieldHashKey;
        }

        public string SymmetricEncrypt(byte[] key, string plainText)
        {
            // The IV is built the same way in SymmetricDecrypt, which is what lets the two
            // round-trip; the key must be 16, 24 or 32 bytes or assigning it throws.
            var iv = new byte[16];
            byte[] array;
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;
                var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
                using (var memoryStream = new MemoryStream())
                {
                    // Writer and crypto stream are disposed before ToArray so the final padded
                    // block is flushed into the memory stream.
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    using (var streamWriter = new StreamWriter((Stream) cryptoStream))
                    {
                        streamWriter.Write(plainText);
                    }

                    array = memoryStream.ToArray();
                }
            }

            return Convert.ToBase64String(array);
        }

        public string SymmetricDecrypt(byte[] key, string cipherText)
        {
            var iv = new byte[16];
            // Expects Base64 produced by SymmetricEncrypt; a wrong key or altered text can fail
            // with a CryptographicException.
            var buffer = Convert.FromBase64String(cipherText);

            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;
                var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
                using (var memoryStream = new MemoryStream(buffer))
                using (var cryptoStream = new CryptoStream((Stream) memoryStream, decryptor, CryptoStreamMode.Read))
                using (var streamReader = new StreamReader((Stream) cryptoStream))
                {
                    // Reads the whole decrypted stream as text, matching the UTF-8 StreamWriter
                    // used when encrypting.
                    return streamReader.ReadToEnd();
                }
            }
        }
    }
}
