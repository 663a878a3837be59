/*
 * Builds a UiPathDataProtector for a partition. When EncryptionKeyPerTenant is set, it reads the
 * partition's key identifier from the Settings table and asks the registered IKeyProvider for the
 * matching key bytes. Otherwise it passes a null identifier, which ConfigFileKeyProvider ignores
 * when returning its single key. The database context, settings and key provider are all injected,
 * and the ambient CancellationTokenProvider.Current token flows into both the query and the key
 * lookup.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.Services;
using UiPath.IdentityServer.Infrastructure.Data;

namespace UiPath.DataProtection
{
    public class UiPathDataProtectionProvider : IUiPathDataProtectionProvider
    {
        public static class Constants
        {
            /// <summary>
            /// Settings row key under which each partition stores the identifier returned by
            /// GenerateAndStoreEncryptionKeyAsync.
            /// </summary>
            public const string EncryptionKeyIdentifier = "MultiTenancy.EncryptionKeyIdentifier";
        }

        private readonly ApplicationDbContext _dbContext;
        private readonly EncryptionSettings _encryptionSettings;
        private readonly IKeyProvider _encryptionKeyProvider;

        public UiPathDataProtectionProvider(
            IOptions<EncryptionSettings> settings, 
            IKeyProvider encryptionKeyProvider,
            ApplicationDbContext dbContext)
        {
            _dbContext = dbContext;
            _encryptionSettings = settings.Value;
            _encryptionKeyProvider = encryptionKeyProvider;
        }

        public async Task<IUiPathDataProtector> CreateProtectorAsync(int partitionId)
        {
            // Example: with per-tenant keys and partition 3, the identifier comes from the
            // Settings row where Key is this constant and PartitionId is 3. Without per-tenant
            // keys, no query runs.
            var encryptionKeyIdentifier = _encryptionSettings.EncryptionKeyPerTenant
                ? await GetEncryptionKeyIdentifierAsync(partitionId)
                : null;

            // The bytes returned by the key provider become the protector's AES key without any
            // length check here.
            return new UiPathDataProtector(await _encryptionKeyProvider.GetEncryptionKeyAsync(encryptionKeyIdentifier, CancellationTokenProvider.Current));
        }

        private async Task<string> GetEncryptionKeyIdentifierAsync(int partitionId)
        {
            // If several rows match, FirstOrDefaultAsync takes one of them, with no ordering
            // applied.
            var setting = await _dbContext.Settings.FirstOrDefaultAsync(st => st.Key == Constants.EncryptionKeyIdentifier && st.PartitionId == partitionId, CancellationTokenProvider.Current);

            if (setting == null)
            {
                // A partition without the setting fails with KeyNotFoundException, not
                // DataProtectionException, so callers that catch only DataProtectionException will
                // not catch it.
                throw new KeyNotFoundException(
                    $"Setting '{Constants.EncryptionKeyIdentifier}' not found for partition {partitionId}.");
            }

            // A null or empty stored value is passed on, and the key provider decides how to
            // reject it.
            return setting.Value;
        }
    }
}
