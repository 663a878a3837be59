/*
 * Creates a protector for a partition by resolving that partition's key. When keys are per tenant,
 * the partition's key identifier is read from the Settings table and handed to the key provider;
 * otherwise null is passed. Calls use the cancellation token from
 * CancellationTokenProvider.Current.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services;
using UiPath.IdentityServer.Infrastructure.Data;

namespace UiPath.DataProtection
{
    /// <summary>
    /// Provides <see cref="IUiPathDataProtector"/> based on the data protection setting.
    /// </summary>
    public class UiPathDataProtectionProvider : IUiPathDataProtectionProvider
    {
        private readonly ApplicationDbContext _dbContext;
        /// <summary>
        /// Taken from the options once at construction, so a settings change only affects providers
        /// created afterwards.
        /// </summary>
        private readonly EncryptionSettings _encryptionSettings;
        private readonly IKeyProvider _encryptionKeyProvider;

        public UiPathDataProtectionProvider(IOptions<EncryptionSettings> settings, IKeyProvider encryptionKeyProvider,
            ApplicationDbContext dbContext)
        {
            _dbContext = dbContext;
            _encryptionSettings = settings.Value;
            _encryptionKeyProvider = encryptionKeyProvider;
        }

        public static class Constants
        {
            /// <summary>
            /// Settings key under which each partition's key identifier is stored, for example the
            /// identifier returned by AzureKeyVaultKeyProvider.
            /// </summary>
            public const string EncryptionKeyIdentifier = "MultiTenancy.EncryptionKeyIdentifier";
        }

        public async Task<IUiPathDataProtector> CreateProtectorAsync(int partitionId)
        {
            // With per-tenant keys off, no database query is made and the key provider gets null.
            var encryptionKeyIdentifier = _encryptionSettings.EncryptionKeyPerTenant
                ? await GetEncryptionKeyIdentifierAsync(partitionId) : null;

            return new UiPathDataProtector(
                await _encryptionKeyProvider.GetEncryptionKeyAsync(encryptionKeyIdentifier,
                    CancellationTokenProvider.Current));
        }

        private async Task<string> GetEncryptionKeyIdentifierAsync(int partitionId)
        {
            // If the partition has no such setting, FirstOrDefaultAsync yields null and a
            // KeyNotFoundException is thrown.
            var setting = await _dbContext.Settings.FirstOrDefaultAsync(st =>
                st.Key == Constants.EncryptionKeyIdentifier && st.PartitionId == partitionId,
                CancellationTokenProvider.Current);
            if (setting == null)
            {
                throw new KeyNotFoundException(
                    $"Setting '{Constants.EncryptionKeyIdentifier}' not found for partition {partitionId}.");
            }
            // The stored value is passed unchanged to the key provider as its identifier.
            return setting.Value;
        }
    }
}
