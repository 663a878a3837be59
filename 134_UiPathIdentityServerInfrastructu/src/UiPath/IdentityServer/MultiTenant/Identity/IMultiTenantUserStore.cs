/*
 * Extends ASP.NET Core Identity's lockout, email and security-stamp user stores for
 * ApplicationUser with lookups and writes keyed by partition. Single-partition finders return one
 * user. Username, email and login finders that can span partitions return arrays.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.MultiTenant.Identity
{
public interface IMultiTenantUserStore : IUserLockoutStore<ApplicationUser>, IUserEmailStore<ApplicationUser>, IUserSecurityStampStore<ApplicationUser>
    {
        Task<ApplicationUser> FindByEmailAndPartitionAsync(string normalizedEmail, int partitionId, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApplicationUser> FindByNameAndPartitionAsync(string normalizedUserName, int partitionId, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApplicationUser> FindByNameOrEmailAndPartitionAsync(string normalizedUserNameOrEmail, int partitionId, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Overload of the inherited FindByIdAsync(string, CancellationToken) that takes a Guid and
        /// a partition id instead.
        /// </summary>
        Task<ApplicationUser> FindByIdAsync(Guid userId, int partitionId, CancellationToken cancellationToken = default(CancellationToken));
        Task<IList<ApplicationUser>> GetUsersAsync(int partitionId, int skipNumber, int takeNumber, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// partitionId is nullable here, and onlyActivePartitions defaults to true, so the wider
        /// search needs false passed explicitly.
        /// </summary>
        Task<ApplicationUser[]> FindUsersByLoginAsync(string loginProvider, string providerKey, int? partitionId, bool onlyActivePartitions = true, CancellationToken cancellationToken = default(CancellationToken));
        Task<IList<ApplicationUser>> FindUsersByTermAsync(string startsWith, int partitionId, int skipNumber, int takeNumber, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// These two take no partition argument and return arrays, and onlyActivePartitions again
        /// defaults to true.
        /// </summary>
        Task<ApplicationUser[]> FindUsersByUsernameAsync(string normalizedUserName, bool onlyActivePartitions = true, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApplicationUser[]> FindUsersByEmailAsync(string normalizedEmail, bool onlyActivePartitions = true, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Looks up one login by provider, provider key and user id, and returns Identity's
        /// IdentityUserLogin&lt;Guid&gt; rather than a user.
        /// </summary>
        Task<IdentityUserLogin<Guid>> FindByLoginAsync(string loginProvider, string providerKey, Guid userId, CancellationToken cancellationToken = default(CancellationToken));
        Task<IList<string>> GetUserPreviousPasswordHashesAsync(ApplicationUser user, int takeNumber, CancellationToken cancellationToken = default(CancellationToken));
        Task<bool> IsInRoleAsync(ApplicationUser user, int partitionId, string normalizedRoleName, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// The partition id comes after the role name here but before it in IsInRoleAsync; the
        /// types differ, so swapped arguments fail to compile.
        /// </summary>
        Task AddToRoleAsync(ApplicationUser user, string normalizedRoleName, int partitionId, CancellationToken cancellationToken = default(CancellationToken));
        Task UpsertUserClaimsAsync(Guid userId, IList<IdentityUserClaim<Guid>> userClaims, CancellationToken cancellationToken = default(CancellationToken));
    }
}
