using System.Collections.Generic;
using System.Linq;
using UiPath.ResourceCatalogService.Application.Orchestrator;
using UiPath.ResourceCatalogService.Core;
using Xunit;

namespace Enterprise.Tests.P363;

public class PermissionMapperTests
{
    [Fact]
    public void Tenant_scopes_keep_only_tenant_view_permissions()
    {
        var user = new UserPermissionsDto { Permissions = new() { "Machines.View", "Packages.View", "Queues.View", "Machines.Edit" } };

        Assert.Equal(new[] { "Machine", "Package" }, user.ToTenantScopes());
        Assert.Empty(((UserPermissionsDto)null).ToTenantScopes());
    }

    [Fact]
    public void Folder_scopes_carry_the_code_of_their_folder_and_skip_folders_without_permissions()
    {
        var folders = new List<UserPermissionsDto>
        {
            new() { FolderCode = "A1", Permissions = new() { "Queues.View", "Schedules.View", "Machines.View" } },
            new() { FolderCode = "B1", Permissions = null },
            new() { FolderCode = "C1", Permissions = new() { "FolderPackages.View" } },
        };

        var scopes = folders.ToFolderScopes(PermissionMapper.FolderPermissions.Contains)
            .Select(x => (x.FolderCode, x.EntityType));

        Assert.Equal(new[] { ("A1", "Queue"), ("A1", "Trigger"), ("C1", "Package") }, scopes);
    }

    [Fact]
    public void Permission_names_map_to_scopes_and_drop_their_entity_type()
    {
        Assert.Equal("View", "Queues.View".ToPermission("Queues"));
        Assert.Equal(string.Empty, PermissionMapper.PermissionToScope("Robots.View"));
        Assert.Equal(new[] { "Asset", "" }, new UserPermissionsDto { Permissions = new() { "Assets.View", "Robots.View" } }
            .ToFolderScopes(_ => true));
    }
}
