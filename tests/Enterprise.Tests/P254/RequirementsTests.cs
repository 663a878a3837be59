using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.TestManagement.Services;
using Xunit;

namespace Enterprise.Tests.P254;

public class RequirementsTests
{
    private static async Task<Guid[]> CreateRequirements(TestManagementHost host, int count)
    {
        var project = await host.AddProject("PAY");
        var requirements = host.Get<IRequirementService>();
        var ids = new Guid[count];
        for (var i = 0; i < count; i++)
        {
            ids[i] = (await requirements.CreateAsync(new CreateRequirement { ProjectId = project, Name = "Requirement " + i })).Id;
        }
        return ids;
    }

    [Fact]
    public async Task Bulk_delete_removes_each_named_requirement_and_counts_them()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var ids = await CreateRequirements(host, 3);

        var result = await host.Get<IRequirementService>().BulkDeleteAsync(new BulkDeleteRequestDto { Ids = ids.Take(2).ToArray() });

        Assert.Equal(2, result.Passed);
        Assert.Equal(0, result.Failed);
        Assert.Equal("Requirement 2", (await host.Get<IRequirementService>().GetByIdAsync(ids[2])).Name);
    }

    [Fact]
    public async Task Bulk_delete_of_more_requirements_than_the_configured_limit_is_refused_before_anything_is_deleted()
    {
        using var host = new TestManagementHost(("ApplicationConfiguration:MaxObjectCountPerRequest", "2"));
        using var request = host.Request();
        var ids = await CreateRequirements(host, 3);

        await Assert.ThrowsAsync<CustomInvalidOperationException>(() =>
            host.Get<IRequirementService>().BulkDeleteAsync(new BulkDeleteRequestDto { Ids = ids }));

        Assert.Equal("Requirement 0", (await host.Get<IRequirementService>().GetByIdAsync(ids[0])).Name);
    }

    [Fact]
    public async Task Test_cases_assigned_to_a_requirement_are_linked_once_and_an_unknown_one_links_none()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var requirement = (await CreateRequirements(host, 1))[0];
        var project = (await host.Get<IRequirementService>().GetByIdAsync(requirement)).ProjectId;
        var cases = new[] { "a", "b" }.Select(n => host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = n }).Result.Id).ToArray();
        var requirements = host.Get<IRequirementService>();

        await requirements.AssignTestCaseAsync(new AssignTestCasesToRequirement { RequirementId = requirement, TestCaseIds = cases });
        await requirements.AssignTestCaseAsync(new AssignTestCasesToRequirement { RequirementId = requirement, TestCaseIds = cases.Take(1).ToArray() });
        await requirements.UnassignTestCaseAsync(new UnAssignTestCasesFromRequirement { RequirementId = requirement, TestCaseIds = cases.Take(1).ToArray() });
        await Assert.ThrowsAsync<CustomNotFoundException>(() => requirements.AssignTestCaseAsync(new AssignTestCasesToRequirement { RequirementId = requirement, TestCaseIds = new[] { cases[0], Guid.NewGuid() } }));

        Assert.Equal(new[] { cases[1] }, await host.Get<IRequirementService>().GetAssignedTestCaseIdsAsync(requirement));
    }
}

public class DefectsTests
{
    [Fact]
    public async Task A_defect_is_created_in_its_project_and_its_sync_status_is_recorded()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");

        var defect = await host.Get<IDefectService>().CreateAsync(new CreateDefect { ProjectId = project, Name = "Card refused" });
        await host.Get<IDefectService>().UpdateDefectSyncStatusAsync(new UpdateDefectSyncStatus { Id = defect.Id, SyncStatus = SyncStatus.Success });

        var read = await host.Get<IDefectService>().GetAsync(defect.Id);
        Assert.Equal(("Card refused", SyncStatus.Success), (read.Name, read.SyncStatus));
    }
}
