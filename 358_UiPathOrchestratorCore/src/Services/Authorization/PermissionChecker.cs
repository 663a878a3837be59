using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Authorization;
using Abp.Authorization.Users;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Runtime.Session;
using Abp.Threading;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Extensions.Queryable;

namespace UiPath.Orchestrator.Core.Services.Authorization;

/// <summary>
/// The orchestrator's permission checker: a user holds a permission when a role that it, or one of
/// its directory groups, holds in its tenant has the permission granted; a session without a user
/// holds none.
/// </summary>
public class PermissionChecker : IPermissionChecker, ITransientDependency
{
    private readonly IAbpSession _session;
    private readonly IUnitOfWorkManager _unitOfWorkManager;
    private readonly IRepository<UserRole, long> _userRoles;
    private readonly DirectoryObjectsCache _directoryObjectsCache;
    private readonly IRolePermissionsCache _rolePermissionsCache;

    public PermissionChecker(IAbpSession session, IUnitOfWorkManager unitOfWorkManager, IRepository<UserRole, long> userRoles,
        DirectoryObjectsCache directoryObjectsCache, IRolePermissionsCache rolePermissionsCache)
    {
        _session = session;
        _unitOfWorkManager = unitOfWorkManager;
        _userRoles = userRoles;
        _directoryObjectsCache = directoryObjectsCache;
        _rolePermissionsCache = rolePermissionsCache;
    }

    public Task<bool> IsGrantedAsync(string permissionName)
        => _session.UserId.HasValue ? IsGrantedAsync(new UserIdentifier(_session.TenantId, _session.UserId.Value), permissionName) : Task.FromResult(false);

    public bool IsGranted(string permissionName) => AsyncHelper.RunSync(() => IsGrantedAsync(permissionName));

    public async Task<bool> IsGrantedAsync(UserIdentifier user, string permissionName)
    {
        using var unitOfWork = _unitOfWorkManager.Begin();
        using (_unitOfWorkManager.Current.SetTenantId(user.TenantId))
        {
            // The user's own roles first: the directory is asked for its groups only when they don't grant it.
            var granted = await AnyRoleGrantsAsync(new List<long> { user.UserId }, permissionName)
                || await AnyRoleGrantsAsync((await _directoryObjectsCache.GetUserGroupIdsAsync(user.UserId, false)).ToList(), permissionName);
            await unitOfWork.CompleteAsync();
            return granted;
        }
    }

    public bool IsGranted(UserIdentifier user, string permissionName) => AsyncHelper.RunSync(() => IsGrantedAsync(user, permissionName));

    private async Task<bool> AnyRoleGrantsAsync(List<long> userIds, string permissionName)
    {
        var roleIds = await _userRoles.GetAll().Where(ur => userIds.Contains(ur.UserId)).Select(ur => ur.RoleId).Distinct().ToListAsync();
        foreach (var roleId in roleIds)
        {
            if ((await _rolePermissionsCache.GetAsync(roleId)).GrantedPermissions.Contains(permissionName))
            {
                return true;
            }
        }

        return false;
    }
}
