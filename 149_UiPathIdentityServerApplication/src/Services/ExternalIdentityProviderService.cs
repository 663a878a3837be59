/*
 * Stores external identity provider records in the database and caches each partition's active
 * providers in a distributed cache under a per-partition key. Create, update, delete and
 * set-exclusive each remove the affected partition's cache entry before changing the database, so
 * later reads fetch fresh rows. GetAllUsableProvidersAsync picks the providers a partition may
 * use. An exclusive provider of the partition comes first, then an exclusive provider of the host
 * partition, and otherwise the two active lists are merged by authentication scheme. Create and
 * update first check the provider with a validator chosen by its authentication scheme.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Validators.ExternalIdentityProviderValidators;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services
{
    public class ExternalIdentityProviderService : IExternalIdentityProviderService
    {
        /// <summary>
        /// For partition 42 the cache key is "IdpUsableCacheKeyPrefix_42".
        /// </summary>
        private const string IdpUsableCacheKeyPrefix = "IdpUsableCacheKeyPrefix_";
        private readonly ApplicationDbContext _dbContext;
        private readonly ICustomDistributedCache _distributedCache;
        private readonly ILogger<ExternalIdentityProviderService> _logger;
        private readonly IPartitionService _partitionService;

        public ExternalIdentityProviderService(
            ApplicationDbContext dbContext,
            ICustomDistributedCache distributedCache,
            IPartitionService partitionService,
            ILogger<ExternalIdentityProviderService> logger)
        {
            _dbContext = dbContext;
            _distributedCache = distributedCache;
            _logger = logger;
            _partitionService = partitionService;
        }

        public async Task<ExternalIdentityProvider> CreateAsync(ExternalIdentityProvider idp)
        {
            // Runs before the cache and database are touched, so an invalid provider leaves both
            // unchanged.
            ValidateProvider(idp);

            await RemoveCacheAsync(idp.PartitionId);

            await _dbContext.ExternalIdentityProviders.AddAsync(idp, CancellationTokenProvider.Current);
            await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);

            return idp;
        }

        public async Task<bool> DeleteAsync(ExternalIdentityProvider idp)
        {
            if (idp is null)
            {
                // A null provider returns false. Otherwise true means the save reported at least
                // one changed row.
                return false;
            }

            await RemoveCacheAsync(idp.PartitionId);

            _dbContext.ExternalIdentityProviders.Remove(idp);
            var changesCount = await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);
            return changesCount != 0;
        }

        /// <summary>
        /// Makes the given provider the partition's only exclusive one by clearing the flag on
        /// every other provider in the same partition and then setting it on this one.
        /// </summary>
        public async Task SetIsExclusiveAsync(ExternalIdentityProvider idp)
        {
            await RemoveCacheAsync(idp.PartitionId);

            var allConflictingIdps = await _dbContext.ExternalIdentityProviders
                .Where(dbProvider => dbProvider.PartitionId == idp.PartitionId && dbProvider.Id != idp.Id)
                .ToListAsync();

            // Both saves below run in one transaction, so they commit together. If an exception
            // skips the commit, the transaction is disposed without committing.
            using var transaction = _dbContext.Database.BeginTransaction();

            foreach (var idpToRemove in allConflictingIdps)
            {
                idpToRemove.IsExclusive = false;
            }
            await _dbContext.SaveChangesAsync();

            idp.IsExclusive = true;
            await _dbContext.SaveChangesAsync();

            await transaction.CommitAsync();
        }

        public async Task<IEnumerable<ExternalIdentityProvider>> GetAllAsync(Guid partitionGlobalId)
        {
            // Filters by the partition's GlobalId through the loaded Partition navigation, not by
            // its int id, and returns untracked entities.
            return await _dbContext.ExternalIdentityProviders
                .Include(col => col.Partition)
                .AsNoTracking()
                .Where(provider => provider.Partition.GlobalId == partitionGlobalId)
                .ToListAsync(CancellationTokenProvider.Current);
        }

        public async Task<IEnumerable<ExternalIdentityProvider>> GetAllUsableProvidersAsync(Partition partition)
        {
            var partitionIdps = await GetPartitionActiveIdpsAsync(partition);
            // When the partition has an exclusive active provider, only that one is returned and
            // host providers are not read.
            if (partitionIdps.Any(idp => idp.IsExclusive, out var exclusiveIdp))
            {
                return new[] { exclusiveIdp };
            }

            var hostIdps = await GetHostPartitionActiveExternalIdentityProvidersAsync();
            if (hostIdps.Any(idp => idp.IsExclusive, out var exclusiveHostIdp))
            {
            	return new[] { exclusiveHostIdp };
            }

            // With no exclusive provider on either side, providers that share an authentication
            // scheme are counted once. The hash is taken from the scheme, so it stays consistent
            // with the equality test.
            return partitionIdps
                .Union(hostIdps, (a, b) => a.AuthenticationScheme == b.AuthenticationScheme, a => a.AuthenticationScheme.GetHashCode())
                .ToList();
        }

        public async Task<IEnumerable<ExternalIdentityProvider>> GetHostPartitionActiveExternalIdentityProvidersAsync()
        {
            // Goes through the same cached lookup, so a null host partition yields an empty list.
            var hostPartition = await _partitionService.GetHostPartitionAsync();
            return await GetPartitionActiveIdpsAsync(hostPartition);
        }

        public async Task<ExternalIdentityProvider> GetAsync(int providerId)
        {
            // Unlike the list queries, this result is tracked, so changes made to it are saved
            // through this context. It returns null when no provider has the id.
            return await _dbContext.ExternalIdentityProviders
                .Include(col => col.Partition)
                .FirstOrDefaultAsync(idp => idp.Id == providerId, CancellationTokenProvider.Current);
        }

        public async Task<ExternalIdentityProvider> GetFirstActiveOrDefaultAsync(string authenticationScheme)
        {
            // Searches across all partitions and returns the first active match, with no ordering
            // applied.
            return await _dbContext.ExternalIdentityProviders
                .AsNoTracking()
                .FirstOrDefaultAsync(
                    idp => idp.AuthenticationScheme == authenticationScheme && idp.IsActive,
                    CancellationTokenProvider.Current);
        }

        public async Task<ExternalIdentityProvider> UpdateAsync(ExternalIdentityProvider idp)
        {
            ValidateProvider(idp);

            // FindAsync returns an already tracked entity if there is one and otherwise queries
            // the database. When no row has the id, the method returns null and changes nothing.
            var dbIdp = await _dbContext.ExternalIdentityProviders.FindAsync(new object[] { idp.Id }, CancellationTokenProvider.Current);
            if (!(dbIdp is null))
            {
                // Clears the cache of the stored row's partition.
                await RemoveCacheAsync(dbIdp.PartitionId);

                // Copies the incoming values onto the tracked row, so only the properties that
                // differ are written.
                _dbContext.Entry(dbIdp).CurrentValues.SetValues(idp);
                await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);
            }

            return dbIdp;
        }

        private void ValidateProvider(ExternalIdentityProvider provider)
        {
            if (provider is null)
            {
                throw new ArgumentNullException(nameof(provider));
            }

            // The factory can return null for a scheme, and then no validation is done.
            var validator = ExternalIdentityProviderValidatorFactory.CreateProviderValidator(provider.AuthenticationScheme);
            validator?.ValidateProvider(provider);
        }

        private static string GenerateUsableIdpsCacheKey(int partitionId)
        {
            return $"{IdpUsableCacheKeyPrefix}{partitionId}";
        }

        private async Task<IEnumerable<ExternalIdentityProvider>> GetPartitionActiveIdpsAsync(Partition partition)
        {
            _logger.LogDebug("Calling GetPartitionActiveIdpsAsync with partition parameter {partitionGlobalId}", partition?.GlobalId);

            if (partition is null)
            {
                return Enumerable.Empty<ExternalIdentityProvider>();
            }

            var cacheKey = GenerateUsableIdpsCacheKey(partition.Id);
            // The query passed to the cache reads only this partition's active providers,
            // untracked and with Partition loaded.
            return await _distributedCache.GetAsync(
                cacheKey,
                async () => await _dbContext.ExternalIdentityProviders
                .Include(idp => idp.Partition)
                .AsNoTracking()
                .Where(idp => idp.PartitionId == partition.Id && idp.IsActive)
                .ToListAsync(CancellationTokenProvider.Current)
                , CancellationTokenProvider.Current);
        }

        private async Task RemoveCacheAsync(int partitionId)
        {
            var cacheKey = GenerateUsableIdpsCacheKey(partitionId);
            await _distributedCache.RemoveAsync(cacheKey, CancellationTokenProvider.Current);
        }
    }
}
