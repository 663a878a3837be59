using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using Xunit;

namespace Enterprise.Tests.P254;

public class ConnectorsTests
{
    private static async Task<Guid> AddConnector(TestManagementHost host, Guid project, string name, bool defects = false, bool requirements = false) =>
        (await host.Get<IConnectorService>().CreateAsync(new CreateConnector { ProjectId = project, Name = name, Type = "Jira", Capabilities = new Capabilities { SyncDefects = defects, SyncRequirements = requirements } })).Id;

    [Fact]
    public async Task Connectors_are_listed_by_name_per_project_and_their_capabilities_add_up_per_project()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var other = await host.AddProject("OPS");
        var connectors = host.Get<IConnectorService>();
        await AddConnector(host, project, "tracker", requirements: true);
        await AddConnector(host, project, "bugs", defects: true);
        await AddConnector(host, other, "tracker");

        Assert.Equal(new[] { "bugs", "tracker" }, (await connectors.GetAllByProjectIdAsync(project)).Select(c => c.Name));
        Assert.Equal("tracker", Assert.Single(await connectors.GetWithCapabilityForProject(CapabilityType.Requirement, project)).Name);
        Assert.Empty(await connectors.GetWithCapabilityForProjectOfType(CapabilityType.Defect, project, "Sap"));
        var capabilities = await connectors.GetCapabilitiesByProjectIdAsync(project);
        Assert.Equal((true, true, false), (capabilities.SyncDefects, capabilities.SyncRequirements, capabilities.SyncExecutions));
        Assert.False(await connectors.HasCapabilityByProjectIdAsync(other, CapabilityType.Requirement));
    }

    [Fact]
    public async Task A_name_taken_in_the_project_is_refused_on_create_and_rename()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var connectors = host.Get<IConnectorService>();
        await AddConnector(host, project, "tracker");
        var bugs = await AddConnector(host, project, "bugs");

        await Assert.ThrowsAsync<CustomDuplicateUniqueConstraintException>(() => AddConnector(host, project, "tracker"));
        await Assert.ThrowsAsync<CustomDuplicateUniqueConstraintException>(() => connectors.UpdateAsync(new UpdateConnector { Id = bugs, Name = "tracker" }));
        Assert.Equal("bugs", (await connectors.UpdateAsync(new UpdateConnector { Id = bugs, Name = "bugs" })).Name);
    }

    [Fact]
    public async Task A_second_defect_connector_is_refused_while_being_created_or_updated()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var connectors = host.Get<IConnectorService>();
        await AddConnector(host, project, "bugs", defects: true);
        var second = await AddConnector(host, project, "tracker");
        var third = await AddConnector(host, project, "issues");

        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => connectors.UpdateConnectorCapabilitiesAsync(
            new UpdateConnectorCapabilities { Id = second, SyncDefects = true, UpdateMode = UpdateMode.OnUpdateConfiguration }));
        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => connectors.UpdateConnectorCapabilitiesAsync(
            new UpdateConnectorCapabilities { Id = third, SyncDefects = true, UpdateMode = UpdateMode.OnCreateConfiguration }));

        Assert.False((await connectors.GetCapabilitiesByIdAsync(second)).SyncDefects);
    }
}
