using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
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
}
