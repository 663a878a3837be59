using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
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
