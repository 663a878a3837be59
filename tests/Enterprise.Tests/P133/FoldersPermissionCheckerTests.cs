using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp;
using Abp.Authorization;
using Abp.Authorization.Users;
using Abp.MultiTenancy;
using Enterprise.Tests.P358;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Application.Services;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.Authorization.Roles;
using UiPath.Orchestrator.Core.Services.Users;
using Xunit;

namespace Enterprise.Tests.P133;

public class FoldersPermissionCheckerTests
{
    /// <summary>
    /// Grants by the folder the session is in (null: tenant-wide).
    /// </summary>
    private sealed class FolderPermissions : IPermissionChecker
    {
        public readonly HashSet<(long?, string)> Granted = new();
        public FolderSession Session { get; init; }
        public Task<bool> IsGrantedAsync(string permissionName) => Task.FromResult(IsGranted(permissionName));
        public bool IsGranted(string permissionName) => Granted.Contains((Session.OrganizationUnitId, permissionName));
        public Task<bool> IsGrantedAsync(UserIdentifier user, string permissionName) => throw new NotSupportedException();
        public bool IsGranted(UserIdentifier user, string permissionName) => throw new NotSupportedException();
    }

    private sealed class FolderSession : IUiSession
    {
        public long? UserId { get; set; } = 7;
        public int? TenantId { get; set; } = 1;
        public MultiTenancySides MultiTenancySide => MultiTenancySides.Tenant;
        public long? ImpersonatorUserId => null;
        public int? ImpersonatorTenantId => null;
        public IDisposable Use(int? tenantId, long? userId) => throw new NotSupportedException();
        public long? OrganizationUnitId { get; private set; }
        public IReadOnlyCollection<long> OrganizationUnitIds => OrganizationUnitId is long id ? new[] { id } : Array.Empty<long>();
        public string RobotKey => null;
        public string UserKey => null;
        public string AccountName => null;
        public string AccountId => null;
        public string TenantName => null;
        public string TenantKey => null;
        public UiExecutionContext GetExecutionContext() => null;

        public IDisposable UseOrganizationUnit(long organizationUnitId)
        {
            var previous = OrganizationUnitId;
            OrganizationUnitId = organizationUnitId;
            return new DisposeAction(() => OrganizationUnitId = previous);
        }
    }

    private static (FoldersPermissionChecker, FolderPermissions, MemoryRepository<UserOrganizationUnit, long>) Checker()
    {
        var session = new FolderSession();
        var permissions = new FolderPermissions { Session = session };
        var memberships = new MemoryRepository<UserOrganizationUnit, long>();
        var users = new UserManager(new MemoryRepository<UiUser, long>(), new MemoryRepository<UserLogin, long>(), new MemoryRepository<UiRole, int>(), new MemoryRepository<UserRole, long>(), memberships);
        return (new FoldersPermissionChecker(permissions, session, users), permissions, memberships);
    }

    [Fact]
    public async Task A_tenant_wide_grant_is_enough_and_a_folder_grant_counts_only_in_a_folder_the_user_belongs_to()
    {
        var (checker, permissions, memberships) = Checker();
        permissions.Granted.Add((5, "SubFolders.Edit"));
        permissions.Granted.Add((6, "SubFolders.Edit"));
        memberships.Insert(new UserOrganizationUnit(1, 7, 5));

        await checker.AuthorizeEditAsync(5);
        await Assert.ThrowsAsync<AuthorizationException>(() => checker.AuthorizeEditAsync(new long[] { 5, 6 }));
        await Assert.ThrowsAsync<AbpAuthorizationException>(() => checker.AuthorizeDeleteAsync(5));
        await Assert.ThrowsAsync<AbpAuthorizationException>(() => checker.AuthorizeEditAsync(Array.Empty<long>()));

        permissions.Granted.Add((null, "Units.Edit"));
        await checker.AuthorizeEditAsync(6);
    }

    [Fact]
    public async Task A_move_to_the_root_needs_delete_in_the_folder_and_tenant_wide_create_and_edit()
    {
        var (checker, permissions, memberships) = Checker();
        memberships.Insert(new UserOrganizationUnit(1, 7, 5));
        permissions.Granted.Add((5, "SubFolders.Delete"));
        permissions.Granted.Add((null, "Units.Create"));

        await Assert.ThrowsAsync<AbpAuthorizationException>(() => checker.AuthorizeMoveAsync(5, null));
        permissions.Granted.Add((null, "Units.Edit"));
        await checker.AuthorizeMoveAsync(5, null);
        Assert.True(await checker.IsAuthorizedInFolderAsync(5, "SubFolders.Delete"));
        Assert.False(await checker.IsAuthorizedInFolderAsync(6, "SubFolders.Delete"));
    }
}
