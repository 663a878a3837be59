/*
 * Supplies AES keys kept as Base64 text secrets in Key Vault, with separate keys for each
 * partition. A new key is a random 256-bit AES key, Base64-encoded and stored under a name built
 * from the partition id and a new GUID; the returned secret identifier is what later reads look
 * up. Reads check an in-memory dictionary keyed by identifier, fall back to the vault on a miss
 * and cache any non-null value, then decode the Base64 text into raw key bytes.
 */
using Microsoft.Azure.KeyVault.Models;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using UiPath.IdentityServer.Resources.Server;

namespace UiPath.DataProtection.AzureKeyVault
{
    /// <summary>
    /// Implements <see cref="IKeyProvider"/> storing and retrieving encryption keys from
    /// Azure Key Vault.
    /// </summary>
    public class AzureKeyVaultKeyProvider : IKeyProvider
    {
        //one set of encryption keys per partition
        private const string AzureSecretKeyNameFormat = "Partition{0}-EncryptionKey-{1}";

        private readonly IAzureKeyVaultClient _azureKeyVaultClient;
        /// <summary>
        /// Entries are never removed, so a value stays cached for the whole lifetime of this
        /// provider instance.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _encryptionKeyCache =
            new ConcurrentDictionary<string, string>();

        public AzureKeyVaultKeyProvider(IAzureKeyVaultClient azureKeyVaultClient)
        {
            _azureKeyVaultClient = azureKeyVaultClient;
        }

        public async Task<byte[]> GetEncryptionKeyAsync(string encryptionKeyIdentifier = null,
            CancellationToken cancellationToken = default)
        {
            var encryptionKey = await GetEncryptionKeyFromCache(encryptionKeyIdentifier,
                cancellationToken);

            // Null and empty both count as not found, so a secret that exists but holds an empty
            // value fails the same way as a missing one.
            if (string.IsNullOrEmpty(encryptionKey))
            {
                throw new DataProtectionException(Resource.EncryptionKeyNotFound,
                    DataProtectionError.KeyNotFound);
            }

            byte[] encryptionKeyBytes;

            try
            {
                // The secret text must be valid Base64; a 32-byte key from GetRandomEncryptionKey
                // is 44 characters and decodes back to 32 bytes.
                encryptionKeyBytes = Convert.FromBase64String(encryptionKey);
            }
            catch (FormatException e)
            {
                throw new DataProtectionException(Resource.InvalidEncryptionKey, e,
                    DataProtectionError.InvalidKeyFormat);
            }

            return encryptionKeyBytes;
        }

        public Task<string> GenerateAndStoreEncryptionKeyAsync(int partitionId,
            CancellationToken cancellationToken = default)
        {
            // For partition 7 the name is Partition7-EncryptionKey- followed by a 36-character
            // GUID, so each call writes a new secret rather than a new version of an earlier one.
            var azureSecretKeyName = string.Format(AzureSecretKeyNameFormat, partitionId,
                Guid.NewGuid().ToString());
            var encryptionKey = GetRandomEncryptionKey();

            return _azureKeyVaultClient.SetKeyVaultSecret(azureSecretKeyName, encryptionKey,
                cancellationToken);
        }

        private async Task<string> GetEncryptionKeyFromCache(string encryptionKeyIdentifier,
           CancellationToken cancellationToken)
        {
            if (!_encryptionKeyCache.TryGetValue(encryptionKeyIdentifier, out string encryptionKey))
            {
                encryptionKey = await _azureKeyVaultClient.GetKeyVaultSecret(encryptionKeyIdentifier,
                    cancellationToken);

                // Null results are not cached, so a missing secret is asked for again on every
                // call.
                if (encryptionKey != null)
                {
                    // AddOrUpdate copes with two concurrent misses on the same identifier: the
                    // later write simply replaces the earlier one.
                    _encryptionKeyCache.AddOrUpdate(encryptionKeyIdentifier, encryptionKey,
                        (identifier, existing) => encryptionKey);
                }
            }

            return encryptionKey;
        }

        private static string GetRandomEncryptionKey()
        {
            // A new AES provider creates a random key the first time Key is read; at 256 bits that
            // is 32 bytes.
            return Convert.ToBase64String(EncryptionService.GetEncryptionService().Key);
        }
    }
}
