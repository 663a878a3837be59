/*
 * Checks whether the session user holds a package permission on a feed. Library and process feeds
 * use the ordinary permission checker. Folder feeds are resolved to their folder's Code, and the
 * check looks at the roles the user holds at that Code, either directly or through the groups the
 * user belongs to. A role grants access when its cached permission set contains the permission
 * name. Every check returns false, or an empty result, when the session has no user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.Runtime.Session;
using Nito.AsyncEx;
using UiPath.Orchestrator.Packages.Feeds;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Model.Folders;
using UiPath.Orchestrator.Core.Services.Users;

namespace UiPath.Orchestrator.Packages
{
    public class FeedPermissionChecker : IFeedPermissionChecker
    {
        private readonly DirectoryObjectsCache _directoryObjectsCache;
        private readonly UserTreeRolesCache _treeRolesCache;
        private readonly IRolePermissionsCache _rolePermissionsCache;

        private readonly IRepository<UiOrganizationUnitPackageFeed, long>
            _organizationUnitPackageFeedRepository;

        private readonly IRepository<UiOrganizationUnit, long> _organizationUnitRepository;

        private readonly IPermissionChecker _permissionChecker;
        private readonly IAbpSession _session;

        public FeedPermissionChecker(
            DirectoryObjectsCache directoryObjectsCache,
            UserTreeRolesCache treeRolesCache,
            IRolePermissionsCache rolePermissionsCache,
            IRepository<UiOrganizationUnitPackageFeed, long> organizationUnitPackageFeedRepository,
            IRepository<UiOrganizationUnit, long> organizationUnitRepository,
            IPermissionChecker permissionChecker,
            IAbpSession session)
        {
            _directoryObjectsCache = directoryObjectsCache;
            _treeRolesCache = treeRolesCache;
            _rolePermissionsCache = rolePermissionsCache;
            _organizationUnitPackageFeedRepository = organizationUnitPackageFeedRepository;
            _organizationUnitRepository = organizationUnitRepository;
            _permissionChecker = permissionChecker;
            _session = session;
        }

        /// <summary>
        /// With no user in the session this returns false and never calls the permission checker.
        /// </summary>
        public async Task<bool> IsGrantedOnStandardFeedAsync(string permissionName)
        {
            if (!_session.UserId.HasValue)
                return false;
            
            return await _permissionChecker.IsGrantedAsync(permissionName);
        }

        /// <summary>
        /// Runs the batch filter on a one-element array, so it is true only when that id comes
        /// back.
        /// </summary>
        public async Task<bool> IsGrantedOnFolderFeedAsync(Guid feedId, string permissionName)
        {
            var permittedFeedIds =
                await FilterGrantedFolderFeedsAsync(new[] { feedId }, permissionName);

            return permittedFeedIds.Count > 0;
        }

        /// <summary>
        /// Folder feeds first translate the permission name through MapFolderPermission, so a
        /// caller can pass "Packages.View" for any feed type. A purpose outside the four listed
        /// throws ArgumentException.
        /// </summary>
        public Task<bool> IsGrantedAsync(FeedInfo feed, string permissionName)
        {
            return feed.Purpose switch
            {
                FeedType.Library => IsGrantedOnStandardFeedAsync(permissionName),
                FeedType.Processes => IsGrantedOnStandardFeedAsync(permissionName),
                FeedType.LibraryFolder => IsGrantedOnFolderFeedAsync(feed.Id, MapFolderPermission(permissionName)),
                FeedType.ProcessFolder => IsGrantedOnFolderFeedAsync(feed.Id, MapFolderPermission(permissionName)),
                var _ => throw new ArgumentException($"Unknown feed purpose {feed.Purpose}.")
            };
        }

        public async Task<IReadOnlyCollection<Guid>> FilterGrantedFolderFeedsAsync(
            IEnumerable<Guid> feedIds,
            string permissionName)
        {
            var resultList = new List<Guid>();
            var userId = _session.UserId;
            if (!userId.HasValue)
                return resultList;

              // Joins each feed-to-folder link row to its folder and keeps only the requested feed
              // ids, giving a map from feed id to folder Code. A requested feed with no link row
              // is absent from the map, so it is never granted.
              var feedIdToRootCode = await (_organizationUnitPackageFeedRepository.GetAll()
              .Join(_organizationUnitRepository.GetAll(), ouf => ouf.OrganizationUnitId, ou => ou.Id,
                 (ouf, ou) => new {ouf, ou})
              .Where(x => feedIds.Contains(x.ouf.PackageFeedId)))
              .Select(x => new {x.ouf.PackageFeedId, x.ou.Code}).ToDictionaryAsync(x => x.PackageFeedId, x => x.Code);
            
            // Returns early when no requested feed is linked to a folder, before any group lookup
            // or role lookup.
            if (!feedIdToRootCode.Any())
                return resultList;

            // AsyncLazy loads the group ids at most once per call, and only after some feed fails
            // the direct-role check.
            var lazyUserGroupIds = new AsyncLazy<long[]>(async () =>
                (await _directoryObjectsCache.GetUserGroupIdsAsync(userId.Value, false)).ToArray());

            // Walks the caller's sequence rather than the map. The result keeps the input order,
            // and a feed id passed twice is added twice if granted.
            foreach (var feedId in feedIds)
            {
                if (!feedIdToRootCode.TryGetValue(feedId, out var rootCode))
                    continue;

                // Checks the user's own roles first, because a direct grant makes the group lookup
                // unnecessary.
                var userHasPermission = await UserHasPermissionAsync(userId.Value, rootCode, permissionName);

                if (!userHasPermission)
                {
                    // Holds the group ids from the lazy load, and these are what get checked as
                    // user ids below.
                    var tenantIds = await lazyUserGroupIds;
                    userHasPermission =
                        await UsersHavePermissionAsync(tenantIds, rootCode, permissionName);
                }

                if (userHasPermission)
                    resultList.Add(feedId);
            }

            return resultList;
        }
        
        private async Task<bool> UserHasPermissionAsync(long userId, string rootCode, string permissionName)
        {
            var roleIds = await _treeRolesCache.GetRolesAsync(userId, rootCode);
            return await AnyRoleWithPermissionAsync(roleIds, permissionName);
        }

        private async Task<bool> UsersHavePermissionAsync(long[] userIds, string rootCode, string permissionName)
        {
            // Gathers the roles of all the groups into one sequence, so a grant through any single
            // group is enough.
            var roleIds = (await _treeRolesCache.GetRolesAsync(userIds, rootCode)).SelectMany(x => x.Value);
            return await AnyRoleWithPermissionAsync(roleIds, permissionName);
        }

        /// <summary>
        /// Stops at the first role whose permissions contain the name. An empty role sequence
        /// returns false.
        /// </summary>
        private async Task<bool> AnyRoleWithPermissionAsync(IEnumerable<int> roleIds, string permissionName)
        {
            foreach (var roleId in roleIds)
            {
                var rolePermissions = await _rolePermissionsCache.GetAsync(roleId);
                if (rolePermissions.GrantedPermissions.Contains(permissionName))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Turns the four package permissions into their folder counterparts, for example
        /// "Packages.Delete" becomes "FolderPackages.Delete". Any other name passes through
        /// unchanged.
        /// </summary>
        private string MapFolderPermission(string permissionName)
        {
            return permissionName switch
            {
                "Packages.View" =>
                    "FolderPackages.View",
                "Packages.Create" =>
                    "FolderPackages.Create",
                "Packages.Edit" =>
                    "FolderPackages.Edit",
                "Packages.Delete" =>
                    "FolderPackages.Delete",
                var _ => permissionName
            };
        }
    }
}
