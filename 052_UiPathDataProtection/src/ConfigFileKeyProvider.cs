/*
 * Supplies one encryption key shared by every tenant, taken from the
 * EncryptionSettings.EncryptionKey configuration value and decoded from Base64 once in the
 * constructor. A missing or malformed value throws KeyNotFound or InvalidKeyFormat when the
 * container first builds the provider, not at first encryption. GetEncryptionKeyAsync ignores the
 * identifier, including null. GenerateAndStoreEncryptionKeyAsync stores nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;

namespace UiPath.DataProtection
{
    /// <summary>
    /// <see cref="IKeyProvider"/> that manages database encryption with keys in appsettings.json config file
    /// </summary>
    public class ConfigFileKeyProvider : IKeyProvider
    {
        private readonly byte[] _encryptionKey;
        public ConfigFileKeyProvider(IOptions<EncryptionSettings> settings)
        {
            var encryptionSettings = settings.Value;

            if (string.IsNullOrEmpty(encryptionSettings.EncryptionKey))
            {
                throw new DataProtectionException(IdentityServer.Resources.Server.Resource.EncryptionKeyNotFound, DataProtectionError.KeyNotFound);
            }

            try
            {
                _encryptionKey = Convert.FromBase64String(encryptionSettings.EncryptionKey);
            }
            catch (FormatException ex)
            {
                throw new DataProtectionException(IdentityServer.Resources.Server.Resource.InvalidEncryptionKey, ex, DataProtectionError.InvalidKeyFormat);
            }
        }

        public Task<byte[]> GetEncryptionKeyAsync(string encryptionKeyIdentifier = null, CancellationToken cancellationToken = default)
        {
            // Every caller receives the same array instance, so changing its contents would change
            // the key for all protectors.
            return Task.FromResult(_encryptionKey);
        }

        public Task<string> GenerateAndStoreEncryptionKeyAsync(int partitionId, CancellationToken cancellationToken = default)
        {
            // A null result means no key name exists to record for the partition.
            return Task.FromResult((string)null);
        }
    }
}
