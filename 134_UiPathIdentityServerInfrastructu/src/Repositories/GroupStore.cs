/*
 * Entity Framework Core repository for groups, each scoped by a partition id that every query
 * matches along with the group id or name. Writes go through the shared context with one
 * SaveChangesAsync per call, and DbUpdateException (plus InvalidOperationException on creates) is
 * rewrapped as ConflictException. Deletes are soft, setting IsDeleted and DeletionTime on tracked
 * entities. Reads use AsNoTracking, so their groups are detached, whereas UpdateAsync returns the
 * tracked instance it changed.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using Resource = UiPath.IdentityServer.Resources.Server.Resource;

namespace UiPath.IdentityServer.Infrastructure.Repositories
{
    public class GroupStore : IGroupStore
    {
        private readonly ApplicationDbContext _dbContext;

        public GroupStore(
            ApplicationDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// After saving, the group is re-read by partition and name, so the caller gets a fresh
        /// untracked copy with UserMembers loaded rather than the instance passed in.
        /// </summary>
        public async Task<Group> CreateAsync(Group group, CancellationToken ct = default)
        {
            if (group == null)
            {
                throw new ArgumentNullException(nameof(group));
            }

            try
            {
                group.CreationTime = DateTime.UtcNow;
                await _dbContext.Groups.AddAsync(group, ct);
                await _dbContext.SaveChangesAsync(ct);
            }
            catch (InvalidOperationException ex)
            {
                // this happens if the input collections are not correctly set
                throw new ConflictException(Resource.GroupCreateError, ex);
            }
            catch (DbUpdateException ex)
            {
                throw new ConflictException(Resource.GroupCreateError, ex);
            }

            // return the created value
            return await GetByNameAsync(group.PartitionId, group.Name, ct);
        }

        public async Task<bool> DeleteAsync(int partitionId, Guid groupId, CancellationToken ct = default)
        {
            // Loaded tracked so that setting the flags below is picked up by change detection; no
            // match returns false before any write.
            var group = await _dbContext.Groups.SingleOrDefaultAsync(g => g.PartitionId == partitionId && g.Id == groupId);
            if (group == null)
            {
                return false;
            }

            try
            {
                // the delete query filter takes care of filtering out the deleted groups in all get queries
                group.IsDeleted = true;
                group.DeletionTime = DateTime.UtcNow;
                // SaveChangesAsync reports the number of affected rows, so this is true only when
                // the flag update was written.
                return await _dbContext.SaveChangesAsync(ct) > 0;
            }
            catch(DbUpdateException ex)
            {
                throw new ConflictException(Resource.GroupDeleteError, ex);
            }
        }

        public async Task<Group> GetAsync(int partitionId, Guid groupId, CancellationToken ct = default)
        {
            // Loads each membership and its user eagerly; returns null when no group matches, and
            // SingleOrDefaultAsync throws if more than one does.
            return await _dbContext
                    .Groups
                    .Include(g => g.UserMembers)
                    .ThenInclude(m => m.User)
                    .AsNoTracking()
                    .SingleOrDefaultAsync(g => g.PartitionId == partitionId && g.Id == groupId);
        }

        public async Task<Group> GetByNameAsync(int partitionId, string name, CancellationToken ct = default)
        {
            // An empty name is reported as ConflictException rather than ArgumentException,
            // matching how save conflicts surface.
            if (string.IsNullOrEmpty(name))
            {
                throw new ConflictException(Resource.GroupInvalidName);
            }

            // Unlike GetAsync, only UserMembers are included here, not each member's User.
            return await _dbContext.Groups.Include(g => g.UserMembers).AsNoTracking()
                    .SingleOrDefaultAsync(g => g.PartitionId == partitionId && g.Name == name);
        }

        public async Task<IEnumerable<Group>> SearchByNameAsync(int partitionId, string namePrefix, int skip = 0, int take = int.MaxValue, CancellationToken ct = default)
        {
            if (string.IsNullOrEmpty(namePrefix))
            {
                throw new ArgumentException(nameof(namePrefix));
            }
            if (skip < 0)
            {
                throw new ArgumentException(nameof(skip));
            }
            if (take < 0)
            {
                throw new ArgumentException(nameof(take));
            }

            // Filters by prefix before paging: with skip 20 and take 10 the result is the 21st to
            // 30th match; the default take of int.MaxValue returns every match after skip.
            return await _dbContext.Groups.AsNoTracking()
                .Where(g => g.PartitionId == partitionId && g.Name.StartsWith(namePrefix))
                .Skip(skip)
                .Take(take)
                .ToListAsync();
        }

        public async Task<IEnumerable<Group>> GetGroupsAsync(int partitionId, CancellationToken ct = default)
        {
            return await _dbContext.Groups.AsNoTracking()
                .Where(g => g.PartitionId == partitionId).ToListAsync(ct);
        }

        public async Task<Group> UpdateAsync(Group group, CancellationToken ct = default)
        {
            if (group == null)
            {
                throw new ArgumentNullException(nameof(group));
            }

            var existing = await _dbContext.Groups.SingleOrDefaultAsync(g => g.PartitionId == group.PartitionId && g.Id == group.Id);
            if (existing == null)
            {
                throw new ConflictException(string.Format(Resource.GroupNotFound, group.Id, group.PartitionId));
            }

            try
            {
                // Only Name is copied from the input; every other field of the passed group is
                // ignored.
                existing.Name = group.Name;
                existing.LastModificationTime = DateTime.UtcNow;
                await _dbContext.SaveChangesAsync(ct);
            }
            catch (DbUpdateException ex)
            {
                throw new ConflictException(Resource.GroupUpdateError, ex);
            }

            return existing;
        }

        public async Task<bool> BulkDeleteAsync(int partitionId, Guid[] groupIds, CancellationToken ct = default)
        {
            // groupIds.Contains becomes an IN filter, so unknown ids or ids from other partitions
            // are silently left out.
            var groups = await _dbContext.Groups.Where(g => g.PartitionId == partitionId && groupIds.Contains(g.Id)).ToListAsync();
            if (groups == null)
            {
                return false;
            }

            try
            {
                // All groups are flagged before one SaveChangesAsync, so they are saved together
                // and one DbUpdateException covers the batch; with no matches nothing is written
                // and the method returns false.
                foreach(var group in groups)
                {
                    // the delete query filter takes care of filtering out the deleted groups in all get queries
                    group.IsDeleted = true;
                    group.DeletionTime = DateTime.UtcNow;
                }
                
                return await _dbContext.SaveChangesAsync(ct) > 0;
            }
            catch (DbUpdateException ex)
            {
                throw new ConflictException(Resource.GroupDeleteError, ex);
            }
        }

        public async Task BulkCreateAsync(int partitionId, IEnumerable<Group> groups, CancellationToken ct = default)
        {
            try
            {
                // Unlike CreateAsync, CreationTime is not stamped here, so each group keeps the
                // value it carries; all are inserted by one SaveChangesAsync.
                await _dbContext.Groups.AddRangeAsync(groups, ct);
                await _dbContext.SaveChangesAsync(ct);
            }
            catch (InvalidOperationException ex)
            {
                // this happens if the input collections are not correctly set
                throw new ConflictException(Resource.GroupCreateError, ex);
            }
            catch (DbUpdateException ex)
            {
                throw new ConflictException(Resource.GroupCreateError, ex);
            }
        }

        public async Task<bool> ValidateAllGroupsInPartitionAsync(int partitionId, Guid[] groupIds, CancellationToken ct = default)
        {
            // Null or empty input counts as valid.
            if(groupIds == null || groupIds.Length == 0)
            {
                return true;
            }

            // Compares the match count with the array length: for [a, b, c] with only a and b in
            // the partition, 2 is not 3, so false; a duplicated id such as [a, a] also gives 1
            // against 2 and returns false.
            return await _dbContext.Groups.AsNoTracking().Where(g => g.PartitionId == partitionId && groupIds.Contains(g.Id)).CountAsync(ct) == groupIds.Length;
        }
    }
}
