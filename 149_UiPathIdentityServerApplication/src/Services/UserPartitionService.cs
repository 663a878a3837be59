/*
 * Manages user membership in partitions through UserPartition rows. Add and remove first resolve
 * the user by id and the partition by GlobalId, and throw ArgumentException if either is missing.
 * They then find the membership row and write only when something changes. Listing methods run
 * untracked queries and page them through ToPagedResult, after NormalizePagingOptions caps the
 * page size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Infrastructure.Data.Entities;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.IdentityServer.Application.Filtering;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services
{
    public class UserPartitionService : IUserPartitionService
    {
        /// <summary>
        /// The largest page any listing returns, and also the page size used when no paging options
        /// are given.
        /// </summary>
        private const int SinglePageLimit = 1000;
        private readonly ApplicationDbContext _dbContext;
        private readonly ILogger<UserPartitionService> _logger;
        private readonly ILookupNormalizer _lookupNormalizer;

        public UserPartitionService(ApplicationDbContext dbContext, ILogger<UserPartitionService> logger, ILookupNormalizer lookupNormalizer)
        {
            _dbContext = dbContext;
            _logger = logger;
            _lookupNormalizer = lookupNormalizer;
        }

        public async Task AddUserToPartitionAsync(Guid userId, Guid partitionGlobalId)
        {
            _logger.LogInformation("Adding user: {uid} into partition: {pid}.", userId, partitionGlobalId);
            var token = CancellationTokenProvider.Current;
            var user = await GetUserAsync(userId, token);
            var partition = await GetPartitionAsync(partitionGlobalId, token);
            // Rows reference the partition's internal Id, not its GlobalId, so the partition must
            // be loaded first.
            var dbRecord = await _dbContext.UserPartitions.Where(col => col.UserId == user.Id && col.PartitionId == partition.Id).FirstOrDefaultAsync(token);

            // An existing membership makes the call a no-op, so adding the same user twice still
            // stores one row.
            if (dbRecord != null)
            {
                _logger.LogInformation("Found existing user partition record: {dbRecord}", dbRecord);
                return;
            }

            await _dbContext.UserPartitions.AddAsync(new UserPartition
            {
                UserId = user.Id,
                PartitionId = partition.Id,
                CreationTime = DateTime.UtcNow
            }, token);
            await _dbContext.SaveChangesAsync(token);
        }

        public async Task RemoveUserFromPartitionAsync(Guid userId, Guid partitionGlobalId)
        {
            _logger.LogInformation("Removing user: {uid} from partition: {pid}", userId, partitionGlobalId);
            var token = CancellationTokenProvider.Current;
            var user = await GetUserAsync(userId, token);
            var partition = await GetPartitionAsync(partitionGlobalId, token);
            var dbRecord = await _dbContext.UserPartitions.Where(col => col.UserId == user.Id && col.PartitionId == partition.Id).FirstOrDefaultAsync(token);

            // A missing membership is not an error; the call returns without writing.
            if (dbRecord == null)
            {
                _logger.LogInformation("Existing user partition record: {dbRecord}", dbRecord);
                return;
            }

            // The row comes from a tracked query, so Remove followed by SaveChanges deletes it.
            _dbContext.Remove(dbRecord);
            await _dbContext.SaveChangesAsync(token);
        }

        public async Task<PagedResult<Partition>> GetUserPartitionsAsync(Guid userId, PagingOptions pagingOptions)
        {
            _logger.LogInformation("Getting partitions by userId: {uid} with skipNumber: {skipNumber} and takeNumber: {takeNumber}", userId, pagingOptions?.Skip, pagingOptions?.Top);
            var token = CancellationTokenProvider.Current;
            var user = await GetUserAsync(userId, token);

            // Fills in or caps Top before paging; see NormalizePagingOptions.
            pagingOptions = NormalizePagingOptions(pagingOptions);

            // No sort options are passed, so pages come back in whatever order the database
            // returns.
            return await _dbContext.UserPartitions
                .AsNoTracking()
                .Include(col => col.Partition)
                .Where(col => col.UserId == user.Id && col.Partition.Status == PartitionStatus.Active)
                .Select(col => col.Partition)
                .ToPagedResult(pagingOptions, cancellationToken: token);
        }

        /// <summary>
        /// Unlike GetUserPartitionsAsync, this method resolves only the partition. It also accepts
        /// an optional search term and sorting by any ApplicationUser property name.
        /// </summary>
        public async Task<PagedResult<ApplicationUser>> GetPartitionUsersAsync(Guid partitionGlobalId, PagingOptions pagingOptions, SortOptions sortOptions = null, string searchTerm = null)
        {
            _logger.LogInformation("Getting users by partitionId: {pid} with skipNumber: {skipNumber}, takeNumber: {takeNumber}, searchTerm: {searchTerm}, sortBy: {sortBy}, sortOrder: {sortOrder}",
                partitionGlobalId, pagingOptions?.Skip, pagingOptions?.Top, searchTerm, sortOptions?.SortBy, sortOptions?.SortOrder);
            var partition = await GetPartitionAsync(partitionGlobalId, CancellationTokenProvider.Current);

            pagingOptions = NormalizePagingOptions(pagingOptions);

            var query = _dbContext.UserPartitions.AsNoTracking().Where(col => col.PartitionId == partition.Id);
            if (!string.IsNullOrWhiteSpace(searchTerm))
            {
                // The term goes through the same lookup normalizer as stored names and matches as
                // a substring of the normalized user name or email. With an upper-casing
                // normalizer, "ann" becomes "ANN" and matches JOANNE.
                var normalizedTerm = _lookupNormalizer.NormalizeName(searchTerm);
                query = query.Where(col => col.User.NormalizedUserName.Contains(normalizedTerm) || col.User.NormalizedEmail.Contains(normalizedTerm));
            }

            return await query.Include(col => col.User.Groups).Select(col => col.User).ToPagedResult(pagingOptions, sortOptions, CancellationTokenProvider.Current);
        }

        public async Task BulkDeleteUserPartitionsAsync(IEnumerable<Guid> userIds)
        {
            var token = CancellationTokenProvider.Current;
            // Loads each membership of the given users across all partitions; an empty list loads
            // nothing.
            var userPartitions = await _dbContext.UserPartitions.Where(userPartition => userIds.Contains(userPartition.UserId)).ToListAsync(token);
            _logger.LogInformation("The following user-partition memberships: {memberships} will be deactivated.", userPartitions.Select(x => Tuple.Create(x.UserId, x.PartitionId)));
            // All rows are removed and saved in one SaveChanges call.
            _dbContext.RemoveRange(userPartitions);
            await _dbContext.SaveChangesAsync(token);
        }

        /// <summary>
        /// Returns true only when each listed user has a membership row in the partition whose
        /// internal Id is given. It compares the row count with the array length, so a repeated id
        /// (two entries, one row) gives false, and an empty array gives true.
        /// </summary>
        public async Task<bool> ValidateAllUsersInPartitionAsync(int partitionId, Guid[] usersIds)
        {
            var count = await _dbContext.UserPartitions.Where(up => up.PartitionId == partitionId && usersIds.Contains(up.UserId)).CountAsync(CancellationTokenProvider.Current);
            return count == usersIds.Length;
        }

        private async Task<ApplicationUser> GetUserAsync(Guid userId, CancellationToken token)
        {
            // FindAsync looks up by primary key and can return an instance the context already
            // tracks without querying the database.
            var user = await _dbContext.Users.FindAsync(new object[] {userId}, token);
            if (user == null)
            {
                throw new ArgumentException($"Cannot find user: {userId}.");
            }

            return user;
        }

        private async Task<Partition> GetPartitionAsync(Guid partitionGlobalId, CancellationToken token)
        {
            // The partition is read untracked, since callers use only its Id.
            var partition = await _dbContext.Partitions.AsNoTracking().FirstOrDefaultAsync(p => p.GlobalId == partitionGlobalId, token);
            if (partition == null)
            {
                throw new ArgumentException($"Cannot find partition: {partitionGlobalId}.");
            }
            return partition;
        }

        /// <summary>
        /// Null becomes Top 1000 with Skip 0. A Top above 1000 or below zero becomes 1000, so 5000
        /// and -1 both give 1000. Non-null options are changed in place, so the caller's object
        /// sees the new Top.
        /// </summary>
        private static PagingOptions NormalizePagingOptions(PagingOptions pagingOptions)
        {
            if (pagingOptions == null)
            {
                pagingOptions = new PagingOptions
                {
                    Top = SinglePageLimit
                };
            }
            else if (pagingOptions.Top > SinglePageLimit || pagingOptions.Top < 0)
            {
                pagingOptions.Top = SinglePageLimit;
            }

            return pagingOptions;
        }
    }
}
