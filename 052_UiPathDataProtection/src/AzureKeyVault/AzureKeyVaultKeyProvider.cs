/*
 * Keeps per-tenant encryption keys as Base64 secrets in Azure Key Vault. A new key is the random
 * 256-bit key of a fresh AES instance, stored under a name built from the partition id and a GUID.
 * The vault identifier returned for it is the handle callers use for later reads. Reads go through
 * an instance-level cache keyed by identifier, so a key already fetched is served from memory.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.DataProtection.AzureKeyVault;

/// <summary>
/// <see cref="IKeyProvider"/> that manages database encryption with Azure Key Vault Secrets
/// </summary>
public class AzureKeyVaultKeyProvider : IKeyProvider
{
    /// <summary>
    /// Example: partition 7 gives "Partition7-EncryptionKey-" followed by a hyphenated GUID, so
    /// each call creates a distinct secret.
    /// </summary>
    private const string AzureSecretKeyNameFormat = "Partition{0}-EncryptionKey-{1}";
    
    private readonly IAzureKeyVaultClient _azureKeyVaultClient;
    private readonly ConcurrentDictionary<string, string> _encryptionKeyCache = new();

    public AzureKeyVaultKeyProvider(IAzureKeyVaultClient azureKeyVaultClient)
    {
        _azureKeyVaultClient = azureKeyVaultClient;
    }

    /// <summary>
    /// An identifier is required: ConcurrentDictionary rejects a null key with
    /// ArgumentNullException, and that exception is not wrapped.
    /// </summary>
    public async Task<byte[]> GetEncryptionKeyAsync(string encryptionKeyIdentifier = null, CancellationToken cancellationToken = default)
    {
        var encryptionKeyBase64Encoded = await this.GetEncryptionKeyFromCache(encryptionKeyIdentifier, cancellationToken);

        // A missing or empty secret becomes KeyNotFound, and text that is not Base64 becomes
        // InvalidKeyFormat.
        if (string.IsNullOrEmpty(encryptionKeyBase64Encoded))
        {
            throw new DataProtectionException(IdentityServer.Resources.Server.Resource.EncryptionKeyNotFound, DataProtectionError.KeyNotFound);
        }

        byte[] encryptionKey;
        try
        {
            encryptionKey = Convert.FromBase64String(encryptionKeyBase64Encoded);
        }
        catch (FormatException ex)
        {
            throw new DataProtectionException(IdentityServer.Resources.Server.Resource.InvalidEncryptionKey, ex, DataProtectionError.InvalidKeyFormat);
        }

        return encryptionKey;
    }

    public Task<string> GenerateAndStoreEncryptionKeyAsync(int partitionId, CancellationToken cancellationToken = default)
    {
        var randomSecretName = string.Format(AzureSecretKeyNameFormat, partitionId, Guid.NewGuid().ToString());
        // The 256-bit key is 32 bytes, which Base64 encodes as 44 characters.
        var randomEncryptionKeyBase64Encoded = GetRandomEncryptionKey();

        return _azureKeyVaultClient.SetKeyVaultSecret(randomSecretName, randomEncryptionKeyBase64Encoded, cancellationToken);
    }

    private async Task<string> GetEncryptionKeyFromCache(string encryptionKeyIdentifier, CancellationToken cancellationToken)
    {
        // Only non-null results are cached, so a missing secret is looked up again on the next
        // call. If two calls miss at the same time, both fetch, and AddOrUpdate keeps the last
        // value written.
        if (!_encryptionKeyCache.TryGetValue(encryptionKeyIdentifier, out var encryptionKey))
        {
            encryptionKey = await _azureKeyVaultClient.GetKeyVaultSecret(encryptionKeyIdentifier, cancellationToken);
            if (encryptionKey != null)
            {
                _encryptionKeyCache.AddOrUpdate(encryptionKeyIdentifier, encryptionKey, (identifier, existing) => encryptionKey);
            }
        }

        return encryptionKey;
    }
    
    private static string GetRandomEncryptionKey() => Convert.ToBase64String(EncryptionService.GetEncryptionService().Key);
}
