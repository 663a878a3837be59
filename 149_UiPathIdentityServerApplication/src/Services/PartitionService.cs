/*
 * Manages partitions in the database: creation with built-in groups inside one transaction,
 * lookups by numeric Id or GlobalId, soft deletion and a cached host partition. The host partition
 * is read once into a static field shared by every instance and reused until
 * ClearHostPartitionCache resets it. GetHostUserAsync builds on that cache to find an active,
 * non-deleted user whose master partition is the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services
{
    public class PartitionService : IPartitionService
    {
        private readonly ApplicationDbContext _dbContext;
        private readonly ILogger<PartitionService> _logger;
        private readonly IGroupService _groupService;

        /// <summary>
        /// Static, so the cached host partition outlives any one service instance and its
        /// DbContext. It is loaded with AsNoTracking, so it is not attached to any context.
        /// </summary>
        private static Partition _hostPartition;

        public PartitionService(ApplicationDbContext dbContext, IGroupService groupService, ILogger<PartitionService> logger)
        {
            _dbContext = dbContext;
            _logger = logger;
            _groupService = groupService;
        }

        public async Task<Partition> CreateAsync(Partition partition)
        {
            _logger.LogInformation("Creating partition: {partition}.", partition);
            ValidatePartition(partition);

            // GetAsync does not filter on Status, so a GlobalId that belongs to a soft-deleted
            // partition also counts as taken.
            var existingPartition = await GetAsync(partition.GlobalId);
            if (existingPartition != null)
            {
                _logger.LogError("Partition: {existingPartition} already exists.", existingPartition);
                throw new ArgumentException($"Partition already exists with the same global Id: {partition.GlobalId}.");
            }

            partition.Status = PartitionStatus.Active;

            // The partition insert and the group creation share this transaction. If any step
            // before CommitAsync throws, disposing the uncommitted transaction rolls both back.
            using var transaction = _dbContext.Database.BeginTransaction();

            var newPartition = await _dbContext.Partitions.AddAsync(partition);
            await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current);
            // Reload re-reads the saved row so that database-set values are current on the entity,
            // including the Id passed on for the built-in groups.
            await newPartition.ReloadAsync(CancellationTokenProvider.Current);
            await _groupService.CreateBuiltInGroupsAsync(newPartition.Entity.Id);

            await transaction.CommitAsync(CancellationTokenProvider.Current);

            _logger.LogInformation("Created partition: {partition}.", partition);

            return partition;
        }

        public async Task<Partition> GetAsync(int partitionId)
        {
            return await _dbContext.Partitions.FindAsync(new object[] { partitionId }, CancellationTokenProvider.Current);
        }

        public async Task<Partition> GetAsync(Guid partitionGlobalId)
        {
            return await _dbContext.Partitions
                .FirstOrDefaultAsync(p => p.GlobalId == partitionGlobalId, CancellationTokenProvider.Current);
        }

        public async Task<IEnumerable<Partition>> GetBulkAsync(IEnumerable<int> partitionIds)
        {
            // Results are not tracked, so edits to them are not saved. Contains becomes an SQL IN
            // list, and ids with no matching row are simply absent from the result.
            return await _dbContext.Partitions
                .AsNoTracking()
                .Where(p => partitionIds.Contains(p.Id))
                .ToListAsync(CancellationTokenProvider.Current);
        }

        public async Task<bool> DeleteAsync(Guid partitionGlobalId)
        {
            _logger.LogInformation("Deleting partition: {globalId}.", partitionGlobalId);

            var partition = await GetAsync(partitionGlobalId);
            if (partition == null)
            {
                return false;
            }

            if (partition.Type == PartitionType.Host)
            {
                throw new ArgumentException("Host partition cannot be deleted.");
            }

            // Soft delete: the row stays in place with Status set to Deleted. The method returns
            // true when the save changes at least one row.
            partition.Status = PartitionStatus.Deleted;

            return await _dbContext.SaveChangesAsync(CancellationTokenProvider.Current) != 0;
        }

        public async Task<Partition> GetHostPartitionAsync()
        {
            // A cached entry with an empty GlobalId is treated as missing and queried again. If no
            // host row exists, the field stays null and every call queries again.
            if (_hostPartition == null || _hostPartition.GlobalId == Guid.Empty)
            {
                _hostPartition = await _dbContext.Partitions
                    .AsNoTracking()
                    .FirstOrDefaultAsync(p => p.Type == PartitionType.Host, CancellationTokenProvider.Current);
            }

            return _hostPartition;
        }

        public async Task<ApplicationUser> GetHostUserAsync()
        {
            var hostPartition = await GetHostPartitionAsync();

            return await _dbContext.Users
                .AsNoTracking()
                .Where(u => u.MasterPartitionId == hostPartition.Id
                    && u.IsActive
                    && !u.IsDeleted)
                .FirstOrDefaultAsync(CancellationTokenProvider.Current);
        }

        public void ClearHostPartitionCache()
        {
            _hostPartition = null;
        }

        private static void ValidatePartition(Partition partition)
        {
            if (partition == null)
            {
                throw new ArgumentNullException(nameof(partition));
            }

            if (partition.GlobalId == Guid.Empty)
            {
                throw new ArgumentException("Partition`s global Id cannot be empty Guid.");
            }

            if (partition.Type == PartitionType.Host)
            {
                throw new ArgumentException("Cannot create a host partition.");
            }
        }
    }
}
