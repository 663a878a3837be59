/*
 * Authorizes folder operations by checking permissions at tenant level first and, only if those
 * are missing, checking each requested folder for access and for folder-scoped permissions. The
 * per-operation methods pass a pair of permission names to AuthorizeInFolderAsync, which splits
 * them by scope, and moves combine delete, create and edit checks. Folder-scoped checks run inside
 * a session scope that makes the given folder current while it is open, so the permission checker
 * evaluates grants for that folder. Failures surface as exceptions, except in
 * IsAuthorizedInFolderAsync, which returns a boolean.
 */
using Abp.Authorization;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Services.Authorization;
using UiPath.Orchestrator.Core.Services.Users;
using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Application.Services
{
    public class FoldersPermissionChecker : IFoldersPermissionChecker
    {
        private readonly IPermissionChecker _permissionChecker;
        private readonly IUiSession _uiSession;
        private readonly IUserManager _userManager;

        public FoldersPermissionChecker(IPermissionChecker permissionChecker, IUiSession uiSession, IUserManager userManager)
        {
            _permissionChecker = permissionChecker;
            _uiSession = uiSession;
            _userManager = userManager; 
        }

        public Task AuthorizeGetAsync(long folderId) =>
            AuthorizeInFolderAsync([folderId], "Units.View", "SubFolders.View");

        /// <summary>
        /// A null parent means a top-level folder, which has no folder to check in, so only the
        /// tenant-level create permission is demanded.
        /// </summary>
        public async Task AuthorizeCreateAsync(long? parentId)
        {
            if (parentId is not null)
                await AuthorizeInFolderAsync([parentId.Value], "Units.Create", "SubFolders.Create");
            else
                await _permissionChecker.AuthorizeAsync("Units.Create");
        }

        public Task AuthorizeEditAsync(long folderId) =>
            AuthorizeInFolderAsync([folderId], "Units.Edit", "SubFolders.Edit");

        public Task AuthorizeEditAsync(IEnumerable<long> folderIds) =>
            AuthorizeInFolderAsync(folderIds, "Units.Edit", "SubFolders.Edit");

        public Task AuthorizeDeleteAsync(long folderId) =>
            AuthorizeInFolderAsync([folderId], "Units.Delete", "SubFolders.Delete");

        /// <summary>
        /// Moving needs delete rights on the folder itself, plus create and edit rights under the
        /// target parent; a null target parent falls back to tenant-level permissions. The checks
        /// run in sequence, and the first failure throws, so the later checks are skipped.
        /// </summary>
        public async Task AuthorizeMoveAsync(long folderId, long? targetParentId)
        {
            // Authorize all operations that need to be performed
            await AuthorizeDeleteAsync(folderId);
            await AuthorizeCreateAsync(targetParentId);

            if (targetParentId is not null)
                await AuthorizeEditAsync(targetParentId.Value);
            else
                await _permissionChecker.AuthorizeAsync("Units.Edit");
        }

        /// <summary>
        /// Every listed permission must be granted in the folder, and the first missing one throws
        /// from AuthorizeAsync.
        /// </summary>
        public async Task AuthorizeFolderScopedAsync(long folderId, params string[] permissions)
        {
            using (_uiSession.UseOrganizationUnit(folderId))
            {
                foreach (string permission in permissions)
                    await _permissionChecker.AuthorizeAsync(permission);
            }
        }

        public async Task AuthorizeInFolderAsync(IEnumerable<long> folderIds, params string[] permissions)
        {
            // The grouping is indexed by both scopes directly, so each call yields one
            // orchestrator set and one folder set.
            var requiredPermissionsByScope = PermissionsHelper.GroupPermissionsByScope(permissions, true);
            string[] orchestratorPermissions = requiredPermissionsByScope[PermissionScopes.Orchestrator].ToArray();
            string[] folderPermissions = requiredPermissionsByScope[PermissionScopes.Folder].ToArray();

            // If user does have permissions required at the tenant/orchestrator level, there's no need for further checks.
            if (await _permissionChecker.IsGrantedAsync(false, orchestratorPermissions))
                return;

            //If not compute the matching target permissions in the requested folders
            if (!folderIds.Any())
                throw new AbpAuthorizationException(Resource.Auth_NotAuthorized);

            // Every folder must pass, and the loop throws at the first folder the user cannot
            // access or lacks the folder permissions in. Because requireAll is false in
            // IsGrantedAsync, any one permission of a set is enough.
            foreach (var folderId in folderIds)
            {
                await ValidateFolderAccessAsync(folderId);

                using (_uiSession.UseOrganizationUnit(folderId))
                {
                    if (!await _permissionChecker.IsGrantedAsync(false, folderPermissions))
                    {
                        throw new AbpAuthorizationException(Resource.Auth_NotAuthorized);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a boolean instead of throwing, and skips the folder access check made by
        /// ValidateFolderAccessAsync.
        /// </summary>
        public async Task<bool> IsAuthorizedInFolderAsync(long folderId, string permission)
        {
            using (_uiSession.UseOrganizationUnit(folderId))
            {
                return await _permissionChecker.IsGrantedAsync(permission);
            }
        }

        /// <summary>
        /// A session without a user id is refused outright; otherwise the user manager decides
        /// whether the user, in the current tenant, can access the folder. This throws
        /// AuthorizationException, unlike the AbpAuthorizationException thrown elsewhere in this
        /// class.
        /// </summary>
        private async Task ValidateFolderAccessAsync(long folderId)
        {
            var  validAccess = _uiSession.UserId.HasValue
                    && await _userManager.CanAccessOrganizationUnitAsync(new Abp.UserIdentifier(_uiSession.TenantId, _uiSession.UserId.Value), folderId);

            if (validAccess)
                return;

            throw new AuthorizationException(Resources.Enums.ErrorCode.NotAuthorized, LocalizableMessage.Create(nameof(Resource.Auth_NotAuthorized)));
        }
    }
}
