/*
 * Creates, updates, looks up and soft-deletes tenant rows through the EF Core context, keeping
 * each tenant paired with a Partition whose status mirrors the tenant's active or deleted state.
 * Lookups by name go through a distributed cache keyed on the normalized name, and every write
 * path evicts that entry before changing the tenant. Creating or upserting a tenant saves it
 * inside a transaction together with built-in group creation for new tenants and, when per-tenant
 * encryption is enabled, generating a key and recording its identifier as a partition setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.DataProtection;
using UiPath.IdentityServer.Application.Services.Interfaces;
using static UiPath.IdentityServer.Common.Constants;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Resources.Server;
using Microsoft.AspNetCore.Identity;

namespace UiPath.IdentityServer.Application.Services
{
    public class TenantService : ITenantService
    {
        /// <summary>
        /// Prefix joined to the normalized tenant name to form the cache key; for a normalized name
        /// ACME the key is TenantNameKeyACME.
        /// </summary>
        private const string TenantNameKeyPrefix = "TenantNameKey";

        private readonly ICustomDistributedCache _distributedCache;
        private readonly ApplicationDbContext _dbContext;
        private readonly IKeyProvider _encryptionKeyProvider;
        private readonly ISettingService _settingService;
        private readonly EncryptionSettings _encryptionSettings;
        private readonly ILookupNormalizer _keyNormalizer;
        private readonly IGroupService _groupService;

        public TenantService(ApplicationDbContext dbContext, IKeyProvider encryptionKeyProvider, ISettingService settingService, IGroupService groupService,
            IOptions<EncryptionSettings> encryptionSettings, ILookupNormalizer lookupNormalizer, ICustomDistributedCache distributedCache)
        {
            _dbContext = dbContext;
            _encryptionKeyProvider = encryptionKeyProvider;
            _settingService = settingService;
            _groupService = groupService;
            // Options are unwrapped once, so the encryption settings are read as they stood when
            // the service was built.
            _encryptionSettings = encryptionSettings.Value;
            _keyNormalizer = lookupNormalizer;
            _distributedCache = distributedCache;
        }

        /// <summary>
        /// Upserts by normalized name: an existing tenant only takes IsActive, EnableBasicAuth and
        /// GlobalId from the argument, and the tracked database entity is returned in place of the
        /// argument; a new tenant gets a GlobalId if it has none and a fresh Tenant-type Partition
        /// sharing that GlobalId.
        /// </summary>
        public async Task<Tenant> CreateOrUpdateAsync(Tenant tenant)
        {
            var token = CancellationTokenProvider.Current;

            tenant.NormalizedName = _keyNormalizer.NormalizeName(tenant.Name);
            // Partition is included because UpdateTenantValues writes Partition.Status on the
            // loaded entity.
            var dbTenant = await _dbContext.Tenants
                .Include(tnt => tnt.Partition)
                .FirstOrDefaultAsync(tnt => tnt.NormalizedName == tenant.NormalizedName, token);
                
            if (dbTenant != null)
            {
                // Evicts the name cache entry before the change so a later GetAsync(string) reads
                // the new state from the database.
                await RemoveCacheAsync(dbTenant);

                UpdateTenantValues(tenant, dbTenant);

                dbTenant.GlobalId = tenant.GlobalId;
                tenant = dbTenant;
            }
            else
            {
                if (tenant.GlobalId == Guid.Empty)
                {
                    tenant.GlobalId = Guid.NewGuid();
                }

                tenant.Partition = new Partition
                {
                    Type = PartitionType.Tenant,
                    GlobalId = tenant.GlobalId
                };
                await _dbContext.Tenants.AddAsync(tenant, token);
            }

            tenant.NormalizedName = _keyNormalizer.NormalizeName(tenant.Name);

            // The save, group creation and key setup share one transaction; if any step throws,
            // the transaction is disposed without Commit and the saved tenant change is rolled
            // back.
            using var transaction = _dbContext.Database.BeginTransaction();
            await _dbContext.SaveChangesAsync(token);

            if (dbTenant == null)
            {
                // Only new tenants get built-in groups; Partition.Id is read after
                // SaveChangesAsync, when EF Core has written back any store-generated key.
                await _groupService.CreateBuiltInGroupsAsync(tenant.Partition.Id);
            }
            
            // Runs on the update path as well, so every call asks the key provider for a key and
            // hands its identifier to the setting service again.
            await InitializeEncryptionKey(tenant);
            transaction.Commit();

            return tenant;
        }

        /// <summary>
        /// Updates by GlobalId rather than name and touches only the active state and basic-auth
        /// flag; returns null when no tenant has that GlobalId, and creates no groups or keys.
        /// </summary>
        public async Task<Tenant> UpdateAsync(Tenant tenant)
        {
            var token = CancellationTokenProvider.Current;


            var dbTenant = await _dbContext
                .Tenants
                .Include(tnt => tnt.Partition)
                .FirstOrDefaultAsync(tn => tn.GlobalId == tenant.GlobalId, token);

            if (dbTenant != null)
            {
                await RemoveCacheAsync(dbTenant);

                UpdateTenantValues(tenant, dbTenant);

                await _dbContext.SaveChangesAsync(token);
            }

            return dbTenant;
        }

        private void UpdateTenantValues(Tenant source, Tenant destination)
        {
            destination.IsActive = source.IsActive;
            destination.EnableBasicAuth = source.EnableBasicAuth;
            // Partition status follows IsActive: true gives Active, false gives Inactive.
            destination.Partition.Status = source.IsActive ? PartitionStatus.Active : PartitionStatus.Inactive;
        }

        public async Task<IEnumerable<Tenant>> GetAllAsync()
        {
            return await _dbContext.Tenants
                .AsNoTracking()
                .ToListAsync(CancellationTokenProvider.Current);
        }

        public async Task<Tenant> GetAsync(int tenantId)
        {
            // FindAsync looks up by primary key, first checking entities already tracked by the
            // context, and returns a tracked tenant without its Partition loaded.
            return await _dbContext.Tenants.FindAsync(new object[] { tenantId }, CancellationTokenProvider.Current);
        }

        public async Task<Tenant> GetAsync(string tenantName)
        {
            // Null or empty names return null without touching the cache or database.
            if (string.IsNullOrEmpty(tenantName))
            {
                return null;
            }

            tenantName = _keyNormalizer.NormalizeName(tenantName);
            var cacheKey = GetTenantByNameCacheKey(tenantName);

            // The delegate is the no-tracking query that fills the cache; it includes the
            // Partition so cached tenants carry their partition status.
            return await _distributedCache.GetAsync(
                    cacheKey,
                    async () => await _dbContext.Tenants
                        .AsNoTracking()
                        .Include(t => t.Partition)
                        .FirstOrDefaultAsync(tnt => tnt.NormalizedName == tenantName, CancellationTokenProvider.Current),
                    CancellationTokenProvider.Current);
        }

        public async Task<Tenant> GetAsync(Guid tenantGlobalId)
        {
            // No-tracking and without the Partition, unlike the name lookup.
            return await _dbContext
                .Tenants
                .AsNoTracking()
                .FirstOrDefaultAsync(tnt => tnt.GlobalId == tenantGlobalId, CancellationTokenProvider.Current);
        }

        public async Task<Tenant> GetByPartitionIdAsync(int partitionId)
        {
            return await _dbContext.Tenants
                .AsNoTracking()
                .FirstOrDefaultAsync(tnt => tnt.PartitionId == partitionId, CancellationTokenProvider.Current);
        }

        /// <summary>
        ///     Soft delete, but doesn't remove the applications belonging to the tenant.
        /// </summary>
        public async Task<bool> SoftDeleteAsync(Guid tenantGlobalId)
        {
            var tenant = await _dbContext.Tenants
                .Include(t => t.Partition)
                .FirstOrDefaultAsync(tnt => tnt.GlobalId == tenantGlobalId, CancellationTokenProvider.Current);
            if (tenant == null)
            {
                return false;
            }

            // Compares the stored Name exactly, and runs before any cache eviction or change.
            if (tenant.Name == "host")
            {
                throw new ArgumentException("The host tenant cannot be deleted.");
            }

            await RemoveCacheAsync(tenant);

            tenant.IsDeleted = true;
            tenant.Partition.Status = PartitionStatus.Deleted;
            var deleteResult = await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);

            // SaveChangesAsync returns the number of rows written, so true means at least one row
            // changed.
            return deleteResult != 0;
        }

        public async Task<IList<Tenant>> GetTenantsByUser(Guid userId)
        {
            // Joins tenants to users whose MasterPartitionId equals the tenant's PartitionId and
            // keeps rows for the given user, yielding the tenants of that user's master partition
            // as tracked entities, or an empty list.
            return await _dbContext.Tenants.Join(
                    _dbContext.Users,
                    tenant => tenant.PartitionId,
                    user => user.MasterPartitionId,
                    (tenant, user) => new { tenant, user })
                .Where(join => userId == join.user.Id)
                .Select(join => join.tenant)
                .ToListAsync(CancellationTokenProvider.Current);
        }

        /// <summary>
        /// Does nothing unless EncryptionKeyPerTenant is set; otherwise a null key identifier from
        /// the provider throws InvalidOperationException, which leaves the caller's transaction
        /// uncommitted.
        /// </summary>
        private async Task InitializeEncryptionKey(Tenant tenant)
        {
            if (!_encryptionSettings.EncryptionKeyPerTenant)
            {
                return;
            }

            var keyIdentifier = await _encryptionKeyProvider
                .GenerateAndStoreEncryptionKeyAsync(tenant.Id, CancellationTokenProvider.Current);

            if (keyIdentifier == null)
            {
                throw new InvalidOperationException(Resource.GenerateAndStoreEncryptionKeyError);
            }

            // The key identifier is stored as a setting scoped to the tenant's partition.
            var settingEntry = new Setting
            {
                Key = "MultiTenancy.EncryptionKeyIdentifier",
                Value = keyIdentifier,
                PartitionId = tenant.PartitionId
            };

            await _settingService.CreateOrUpdateSettingsAsync(new[] { settingEntry }, tenant.GlobalId);
        }

        private static string GetTenantByNameCacheKey(string tenantName)
        {
            return TenantNameKeyPrefix + tenantName;
        }

        private async Task RemoveCacheAsync(Tenant tenant)
        {
            // Uses the entity's stored NormalizedName so the key matches the one GetAsync(string)
            // builds from a normalized name.
            var cacheKey = GetTenantByNameCacheKey(tenant.NormalizedName);
            await _distributedCache.RemoveAsync(cacheKey, CancellationTokenProvider.Current);
        }
    }
}
