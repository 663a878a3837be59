/*
 * Finds, lists and changes ASP.NET Core Identity users, roles, logins and claims, with each lookup
 * scoped to a numeric partition. It extends the Entity Framework user store and queries the shared
 * ApplicationDbContext directly. Name and email lookups match a partition through the
 * UserPartitions join table, while listing, search and lookup by id match the user's
 * MasterPartitionId column. Role operations first resolve the role inside the partition and then
 * work on the UserRoles link rows. Each public method checks cancellation and disposal before it
 * touches the context.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.MultiTenant.Identity
{
    /// <summary>
    /// Adds partition-aware lookups next to the inherited UserStore members, which still work
    /// without a partition.
    /// </summary>
    internal class MultiTenantUserStore : UserStore<ApplicationUser, ApplicationRole, ApplicationDbContext, Guid>, IMultiTenantUserStore
    {
        /// <summary>
        /// Kept as a separate reference so the queries here can reach sets such as UserPartitions
        /// and UserPreviousPasswords on the concrete context type.
        /// </summary>
        private readonly ApplicationDbContext _context;

        public MultiTenantUserStore(ApplicationDbContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// A user can belong to more than one partition through UserPartitions rows, so the join
        /// limits matches to users linked to partitionId. FirstOrDefault returns the first match,
        /// or null when none is linked.
        /// </summary>
        public async Task<ApplicationUser> FindByEmailAndPartitionAsync(string normalizedEmail, int partitionId, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            ThrowIfDisposed();
            return await (from user in _context.Users
                          join userpartition in _context.UserPartitions
                          on user.Id equals userpartition.UserId
                          where (user.NormalizedEmail == normalizedEmail && userpartition.PartitionId == partitionId)
                          select user).FirstOrDefaultAsync(cancellationToken);
        }

        /// <summary>
        /// Role names are unique only within a partition. SingleOrDefault returns null when there
        /// is no match and throws if two roles share both name and partition.
        /// </summary>
        public async Task<ApplicationRole> FindRoleAsync(string normalizedRoleName, int partitionId, CancellationToken cancellationToken)
        {
            return await _context.Roles.SingleOrDefaultAsync(r => r.NormalizedName == normalizedRoleName && r.PartitionId == partitionId, cancellationToken);
        }

        /// <summary>
        /// The link row is saved at once through SaveChangesAsync, so any other pending changes in
        /// the context are saved with it.
        /// </summary>
        public async Task AddToRoleAsync(ApplicationUser user, string normalizedRoleName, int partitionId, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            ThrowIfDisposed();
            ValidateUserAndRole(user, normalizedRoleName);
            ApplicationRole applicationRole = await FindRoleAsync(normalizedRoleName, partitionId, cancellationToken);
            // An unknown role name in this partition fails loudly instead of creating a link to a
            // missing role.
            if (applicationRole == null)
            {
                throw new InvalidOperationException("Role not found " + normalizedRoleName);
            }
            IdentityUserRole<Guid> entity = new IdentityUserRole<Guid>
            {
                RoleId = applicationRole.Id,
                UserId = user.Id
            };
            await _context.UserRoles.AddAsync(entity, cancellationToken);
            await _context.SaveChangesAsync(cancellationToken);
        }

        /// <summary>
        /// Argument order differs from AddToRoleAsync: partitionId comes before the role name.
        /// </summary>
        public async Task<bool> IsInRoleAsync(ApplicationUser user, int partitionId, string normalizedRoleName, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            ThrowIfDisposed();
            ValidateUserAndRole(user, normalizedRoleName);
            ApplicationRole applicationRole = await FindRoleAsync(normalizedRoleName, partitionId, cancellationToken);
            // A role name that does not exist in the partition simply means "not in role".
            // Otherwise the inherited FindUserRoleAsync looks for the user and role link row.
            if (applicationRole != null)
            {
                return await FindUserRoleAsync(user.Id, applicationRole.Id, cancellationToken) != null;
            }
            return false;
        }

        /// <summary>
        /// Works like FindByEmailAndPartitionAsync but matches the normalized user name.
        /// </summary>
        public async Task<ApplicationUser> FindByNameAndPartitionAsync(string normalizedUserName, int partitionId, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            ThrowIfDisposed();
            return await (from user in _context.Users
                          join userpartition in _context.UserPartitions
                          on user.Id equals userpartition.UserId
                          where (user.NormalizedUserName == normalizedUserName && userpartition.PartitionId == partitionId)
                          select user).FirstOrDefaultAsync(cancellationToken);
        }

        /// <summary>
        /// A single input is tested against both the normalized user name and the normalized email,
        /// so a login form can accept either. When one user's name and another user's email both
        /// equal the input, FirstOrDefault picks one of them.
        /// </summary>
        public async Task<ApplicationUser> FindByNameOrEmailAndPartitionAsync(string normalizedUserNameOrEmail, int partitionId, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            ThrowIfDisposed();
            return await (from user in _context.Users
                          join userpartition in _context.UserPartitions
                          on user.Id equals userpartition.UserId
                          where ((user.NormalizedUserName == normalizedUserNameOrEmail || user.NormalizedEmail == normalizedUserNameOrEmail) && userpartition.PartitionId == partitionId)
                          select user).FirstOrDefaultAsync(cancellationToken);
        }

        /// <summary>
        /// Pages over users whose master partition is partitionId, not over every user linked
        /// through UserPartitions. For example, skipNumber 20 and takeNumber 10 return the 21st to
        /// 30th rows.
        /// </summary>
        public async Task<IList<ApplicationUser>> GetUsersAsync(int partitionId, int skipNumber, int takeNumber, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            ThrowIfDisposed();
            return (await _context.Users
                .Where(user => user.MasterPartitionId == partitionId)
                .Skip(skipNumber)
                .Take(takeNumber)
                .ToListAsync(cancellationToken));
        }

        /// <summary>
        /// startsWith is compared as given. Name and Surname are uppercased in the query first, so
        /// an uppercase term such as "JO" matches a Name of "John". Ordering by UserName keeps Skip
        /// and Take pages consistent between calls.
        /// </summary>
        public async Task<IList<ApplicationUser>> FindUsersByTermAsync(string startsWith, int partitionId, int skipNumber, int takeNumber, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            ThrowIfDisposed();
            return (await _context.Users
                .Where(user => user.MasterPartitionId == partitionId && (user.NormalizedUserName.StartsWith(startsWith) || user.NormalizedEmail.StartsWith(startsWith) || user.Name.ToUpper().StartsWith(startsWith) || user.Surname.ToUpper().StartsWith(startsWith)))
                .OrderBy(user => user.UserName)
                .Skip(skipNumber)
                .Take(takeNumber)
                .ToListAsync(cancellationToken));
        }

        /// <summary>
        /// Returns every user holding this external login, which can be several users across
        /// partitions.
        /// </summary>
        public async Task<ApplicationUser[]> FindUsersByLoginAsync(string loginProvider, string providerKey, int? partitionId, bool onlyActivePartitions = true, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            ThrowIfDisposed();

            // Loads the matching user ids without tracking. The array is then used in Contains,
            // which EF turns into an IN list in the second query.
            var userIds = await
               _context.UserLogins.AsNoTracking()
                   .Where(s => s.LoginProvider == loginProvider)
                   .Where(s => s.ProviderKey == providerKey)
                   .Select(s => s.UserId).ToArrayAsync(cancellationToken);

            // When partitionId is null, all users are candidates. Otherwise only users linked to
            // that partition through UserPartitions are.
            var userFilter = partitionId.HasValue ?
                from user in _context.Users
                join userpartition in _context.UserPartitions
                on user.Id equals userpartition.UserId
                where userpartition.PartitionId == partitionId
                select user
                : _context.Users;

            // Loading MasterPartition gives callers the partition entity on each returned user.
            var query = userFilter
                .Include(s => s.MasterPartition)
                .Where(s => userIds.Contains(s.Id));

            // With the default true, users whose master partition is not Active are dropped.
            // Passing false returns them as well.
            if (onlyActivePartitions)
            {
                query = query.Where(s => s.MasterPartition.Status == PartitionStatus.Active);
            }

            return await query.ToArrayAsync(cancellationToken);
        }

        /// <summary>
        /// Matches across all partitions, so one normalized user name can return several users, one
        /// per partition.
        /// </summary>
        public async Task<ApplicationUser[]> FindUsersByUsernameAsync(string normalizedUserName, bool onlyActivePartitions = true, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            ThrowIfDisposed();

            var query = _context.Users
                .Include(s => s.MasterPartition)
                .Where(s => s.NormalizedUserName == normalizedUserName);

            if (onlyActivePartitions)
            {
                query = query.Where(s => s.MasterPartition.Status == PartitionStatus.Active);
            }

            return await query.ToArrayAsync(cancellationToken);
        }

        /// <summary>
        /// Same shape as FindUsersByUsernameAsync but keyed on the normalized email.
        /// </summary>
        public async Task<ApplicationUser[]> FindUsersByEmailAsync(string normalizedEmail, bool onlyActivePartitions = true, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            ThrowIfDisposed();

            var query = _context.Users
                .Include(s => s.MasterPartition)
                .Where(s => s.NormalizedEmail == normalizedEmail);

            if (onlyActivePartitions)
            {
                query = query.Where(s => s.MasterPartition.Status == PartitionStatus.Active);
            }

            return await query.ToArrayAsync(cancellationToken);
        }

        /// <summary>
        /// Checks that this user holds this provider login. The result is not tracked, so changing
        /// it has no effect on SaveChanges. SingleOrDefault throws if the triple appears more than
        /// once.
        /// </summary>
        public async Task<IdentityUserLogin<Guid>> FindByLoginAsync(string loginProvider, string providerKey, Guid userId, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            ThrowIfDisposed();

            return (await _context.UserLogins.AsNoTracking()
                .Where(s => s.LoginProvider == loginProvider)
                .Where(s => s.ProviderKey == providerKey)
                .Where(s => s.UserId == userId)
                .SingleOrDefaultAsync(cancellationToken));

        }

        /// <summary>
        /// Rows are sorted newest first before Take, so takeNumber 3 returns the three most recent
        /// hashes for the user.
        /// </summary>
        public async Task<IList<string>> GetUserPreviousPasswordHashesAsync(ApplicationUser user, int takeNumber, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            ThrowIfDisposed();

            return await _context.UserPreviousPasswords
                .OrderByDescending(x => x.CreationTime)
                .Where(u => u.UserId == user.Id)
                .Select(x => x.PasswordHash)
                .Take(takeNumber)
                .ToListAsync(cancellationToken);
        }

        /// <summary>
        /// Matches the master partition only. A user linked to partitionId solely through
        /// UserPartitions is not found here, unlike in the name and email lookups.
        /// </summary>
        public async Task<ApplicationUser> FindByIdAsync(Guid userId, int partitionId, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            ThrowIfDisposed();
            return await (from user in _context.Users
                          where user.MasterPartitionId == partitionId
                          where user.Id == userId
                          select user)
                            .SingleOrDefaultAsync(cancellationToken);
        }

        /// <summary>
        /// Claims are keyed by ClaimType. A matching existing claim has its value overwritten, and
        /// an unmatched one is inserted. Existing claims whose type is missing from userClaims are
        /// kept unchanged.
        /// </summary>
        public async Task UpsertUserClaimsAsync(Guid userId, IList<IdentityUserClaim<Guid>> userClaims, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            ThrowIfDisposed();
            // Runs synchronously and loads tracked entities, so the value edits below are picked
            // up by SaveChangesAsync. ToDictionary throws ArgumentException if the user already
            // has two claims of the same type.
            var existingClaims = _context.UserClaims.Where(x => x.UserId == userId).ToDictionary(x => x.ClaimType, x => x);
            var newClaims = new List<IdentityUserClaim<Guid>>();

            foreach (var newClaim in userClaims)
            {
                // Only incoming types missing from the stored claims are queued for insert. Two
                // incoming claims of a new type are both added.
                if (existingClaims.TryGetValue(newClaim.ClaimType, out var claim))
                {
                    claim.ClaimValue = newClaim.ClaimValue;
                }
                else
                {
                    newClaims.Add(newClaim);
                }
            }

            _context.UserClaims.AddRange(newClaims);
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Shared guard for AddToRoleAsync and IsInRoleAsync. It runs before any database call, so
        /// bad arguments never reach a query.
        /// </summary>
        private void ValidateUserAndRole(ApplicationUser user, string normalizedRoleName)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            if (string.IsNullOrWhiteSpace(normalizedRoleName))
            {
                throw new ArgumentException("value can not be empty", "normalizedRoleName");
            }
        }
    }
}
