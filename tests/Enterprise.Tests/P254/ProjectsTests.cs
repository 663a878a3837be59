using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using Xunit;

namespace Enterprise.Tests.P254;

public class ProjectsTests
{
    [Fact]
    public async Task A_new_project_is_owned_by_its_creator_and_numbers_its_objects_under_its_prefix()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();

        var project = await host.AddProject("PAY");

        Assert.True(await host.Get<IProjectPermissionService>().IsProjectOwnerAsync(project));
        Assert.Contains(project, await host.Get<IProjectPermissionService>().GetProjectsAccessibleByCurrentUserAsync());
        Assert.Equal("PAY", (await host.Get<IProjectService>().GetByIdAsync(project)).ProjectPrefix);
    }

    [Fact]
    public async Task A_second_project_with_a_taken_prefix_is_refused()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        await host.AddProject("PAY");

        await Assert.ThrowsAsync<CustomDuplicateUniqueConstraintException>(() =>
            host.Get<IProjectService>().CreateAsync(new CreateProject { Name = "Payments", ProjectPrefix = "PAY" }));
    }
}

public class ProjectRolesTests
{
    [Fact]
    public async Task Assigned_roles_never_make_an_owner_and_a_transfer_moves_the_ownership_only()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var permissions = host.Get<IProjectPermissionService>();
        var bob = new DirectoryUserDto { Identifier = TestManagementHost.Bob.IdentityProviderId.Value };

        var failures = await permissions.AssignRolesAsync(new AssignRolesToUsersRequest { ProjectId = project, DirectoryUsers = new[] { bob }, RoleNames = new[] { "Project Owner", "Read Only" } });

        Assert.Empty(failures);
        Assert.False(await permissions.IsProjectOwnerAsync(project, bob.Identifier));
        Assert.False(await permissions.IsProjectAccessible(project, bob.Identifier));

        await permissions.TransferProjectOwnerAsync(new TransferOwnershipRequest { ProjectId = project, User = bob });

        Assert.True(await permissions.IsProjectOwnerAsync(project, bob.Identifier));
        Assert.False(await permissions.IsProjectOwnerAsync(project));
        Assert.True(await permissions.IsProjectAccessible(project));
    }

    [Fact]
    public async Task Ownership_of_a_project_without_an_owner_can_be_given()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var permissions = host.Get<IProjectPermissionService>();
        var bob = new DirectoryUserDto { Identifier = TestManagementHost.Bob.IdentityProviderId.Value };
        var ownerless = Guid.NewGuid();

        await permissions.TransferProjectOwnerAsync(new TransferOwnershipRequest { ProjectId = ownerless, User = bob });

        Assert.True(await permissions.IsProjectOwnerAsync(ownerless, bob.Identifier));
    }
}
