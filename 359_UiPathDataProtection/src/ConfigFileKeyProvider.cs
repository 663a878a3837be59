/*
 * Supplies one fixed AES key taken from the EncryptionKey setting, decoded from Base64 once in the
 * constructor. A missing or badly formed setting makes construction fail with a
 * DataProtectionException. After that, every key request returns the same bytes whatever
 * identifier is passed, and key generation stores nothing and returns null.
 */
using Microsoft.Extensions.Options;
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.IdentityServer.Resources.Server;

namespace UiPath.DataProtection
{
    /// <summary>
    /// Implements <see cref="IKeyProvider"/> managing an encryption key stored in the
    /// settings. The encryption key cannot be changed so it is retrieved once at startup.
    /// </summary>
    public class ConfigFileKeyProvider : IKeyProvider
    {
        /// <summary>
        /// Returned by reference on each request, so every protector shares this one array.
        /// </summary>
        private readonly byte[] _encryptionKey;

        public ConfigFileKeyProvider(IOptions<EncryptionSettings> settings)
        {
            var encryptionKey = settings.Value;

            // An empty setting is treated the same as an absent one and reported as KeyNotFound.
            if (string.IsNullOrEmpty(encryptionKey.EncryptionKey))
            {
                throw new DataProtectionException(Resource.EncryptionKeyNotFound,
                    DataProtectionError.KeyNotFound);
            }

            try
            {
                _encryptionKey = Convert.FromBase64String(encryptionKey.EncryptionKey);
            }
            catch (FormatException e)
            {
                throw new DataProtectionException(Resource.InvalidEncryptionKey, e,
                    DataProtectionError.InvalidKeyFormat);
            }
        }

        public Task<byte[]> GetEncryptionKeyAsync(string encryptionKeyIdentifier = null,
            CancellationToken cancellationToken = default)
        {
            // The identifier is ignored, so a null identifier, as passed when keys are not per
            // tenant, works here.
            return Task.FromResult(_encryptionKey);
        }

        public Task<string> GenerateAndStoreEncryptionKeyAsync(int partitionId,
            CancellationToken cancellationToken = default)
        {
            // A null identifier tells the caller that no key was created.
            return Task.FromResult((string)null);
        }
    }
}
