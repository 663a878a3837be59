using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.SimpleServiceBus.Messages;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Handlers;
using UiPath.TestManagementHub.TestManagement.ProcessManagers;
using UiPath.TestManagementHub.TestManagement.Services;
using Xunit;
using ConnectorCommands = UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;

namespace Enterprise.Tests.P254;

/// <summary>
/// The handlers of the events that connected tools raise and of the defects sent to them, made as
/// the program's container makes them and handed a message as the bus hands it on; what they send
/// or publish is read off the bus.
/// </summary>
public class ConnectorHandlersTests
{
    private static T Handler<T>(TestManagementHost host) => ActivatorUtilities.CreateInstance<T>(host.Provider);

    /// <summary>
    /// What the store holds now, read as a new request reads it (the handlers write in scopes of their own).
    /// </summary>
    private static async Task<List<TDto>> Stored<TService, TDto>(TestManagementHost host, Func<TService, Task<IEnumerable<TDto>>> read)
    {
        using var scope = host.Provider.CreateScope();
        return (await read(scope.ServiceProvider.GetRequiredService<TService>())).ToList();
    }

    [Fact]
    public async Task A_connected_requirement_is_created_updated_or_created_on_update_and_unlinked_and_an_unknown_unlink_is_let_pass()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var handler = Handler<ConnectorRequirementHandler>(host);
        var requirements = host.Get<IRequirementService>();
        var late = Guid.NewGuid();

        await handler.Handle(new ConnectorRequirementCreated { ProjectId = project, Name = "Refunds", ForeignReference = "JIRA-1", ConnectorRequirementId = Guid.NewGuid() });
        var created = Assert.Single(await requirements.GetAllAsync());
        await handler.Handle(new ConnectorRequirementUpdated { Id = created.Id, ProjectId = project, Name = "Refunds in a day", ForeignReference = "JIRA-1", ConnectorRequirementId = created.ConnectorRequirementId });
        await handler.Handle(new ConnectorRequirementUpdated { Id = late, ProjectId = project, Name = "Chargebacks", ForeignReference = "JIRA-2", ConnectorRequirementId = Guid.NewGuid() });
        await handler.Handle(new ConnectorRequirementDeleted { Id = created.Id, ConnectorRequirementId = created.ConnectorRequirementId });
        await handler.Handle(new ConnectorRequirementDeleted { Id = Guid.NewGuid(), ConnectorRequirementId = Guid.NewGuid() });

        var all = (await Stored<IRequirementService, RequirementDto>(host, s => s.GetAllAsync())).OrderBy(r => r.Name).ToList();
        Assert.Equal(new[] { ("Chargebacks", "JIRA-2"), ("Refunds in a day", null) }, all.Select(r => (r.Name, r.ForeignReference)));
        await handler.Handle(new ConnectorRequirementsDeleted { Ids = all.Select(r => r.Id).ToList() });
        Assert.All(await Stored<IRequirementService, RequirementDto>(host, s => s.GetAllAsync()), r => Assert.Null(r.ForeignReference));
    }

    [Fact]
    public async Task A_connected_test_case_is_created_updated_or_created_on_update_and_unlinked_and_an_unknown_unlink_is_let_pass()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var handler = Handler<ConnectorTestCaseHandler>(host);
        var testCases = host.Get<ITestCaseService>();

        await handler.Handle(new ConnectorTestCaseCreated { ProjectId = project, Name = "Pay by card", ForeignReference = "JIRA-1", ConnectorTestCaseId = Guid.NewGuid() });
        var created = Assert.Single(await testCases.GetAllAsync());
        await handler.Handle(new ConnectorTestCaseUpdated { Id = created.Id, ProjectId = project, Name = "Pay by card twice", ForeignReference = "JIRA-1", ConnectorTestCaseId = created.ConnectorTestCaseId.Value });
        await handler.Handle(new ConnectorTestCaseUpdated { Id = Guid.NewGuid(), ProjectId = project, Name = "Pay by cash", ForeignReference = "JIRA-2", ConnectorTestCaseId = Guid.NewGuid() });
        await handler.Handle(new ConnectorTestCaseDeleted { Id = created.Id, ConnectorTestCaseId = created.ConnectorTestCaseId.Value });
        await handler.Handle(new ConnectorTestCaseDeleted { Id = Guid.NewGuid(), ConnectorTestCaseId = Guid.NewGuid() });

        var all = (await Stored<ITestCaseService, TestCaseDto>(host, s => s.GetAllAsync())).OrderBy(t => t.Name).ToList();
        Assert.Equal(new[] { ("Pay by card twice", null), ("Pay by cash", "JIRA-2") }, all.Select(t => (t.Name, t.ForeignReference)));
        await handler.Handle(new ConnectorTestCasesDeleted { Ids = all.Select(t => t.Id).ToList() });
        Assert.All(await Stored<ITestCaseService, TestCaseDto>(host, s => s.GetAllAsync()), t => Assert.Null(t.ForeignReference));
    }

    [Fact]
    public async Task A_defect_goes_to_the_projects_defect_connector_else_it_is_settled_as_not_synced_and_an_unknown_test_case_sends_nothing()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var other = await host.AddProject("OPS");
        var testCases = host.Get<ITestCaseService>();
        var connected = (await testCases.CreateAsync(new CreateTestCase { ProjectId = project, Name = "Pay by card" })).Id;
        var alone = (await testCases.CreateAsync(new CreateTestCase { ProjectId = other, Name = "Restart" })).Id;
        await host.Get<IConnectorService>().CreateAsync(new CreateConnector { ProjectId = project, Name = "bugs", Type = "Jira", Capabilities = new Capabilities { SyncDefects = true } });
        var sent = HandlersTests.Watch<ConnectorCommands.CreateConnectorDefect>(host);
        var settled = HandlersTests.Watch<ConnectorDefectSynced>(host);
        var handler = Handler<TestExecutionDefectHandler>(host);
        var (first, second) = (Guid.NewGuid(), Guid.NewGuid());

        await handler.Handle(new DefectCreated { Id = first, TestCaseId = connected, Name = "Card refused" });
        await handler.Handle(new DefectCreated { Id = second, TestCaseId = alone, Name = "Hangs" });
        await Assert.ThrowsAnyAsync<Exception>(() => handler.Handle(new DefectCreated { Id = Guid.NewGuid(), TestCaseId = Guid.NewGuid() }));

        var command = Assert.Single(sent());
        Assert.Equal((first, project, "Jira"), (command.Id, command.ProjectId, command.Domain));
        var none = Assert.Single(settled());
        Assert.Equal((second, SyncStatus.None), (none.Id, none.SyncStatus));
    }

    [Fact]
    public async Task A_defect_being_synced_records_its_status_and_external_link_once_and_an_unknown_defect_is_let_pass()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var defects = host.Get<IDefectService>();
        var defect = (await defects.CreateAsync(new CreateDefect { ProjectId = project, Name = "Card refused" })).Id;
        var handler = Handler<ConnectorDefectHandler>(host);

        await handler.Handle(new ConnectorDefectSynced { Id = Guid.NewGuid(), SyncStatus = SyncStatus.InProgress });
        await handler.Handle(new ConnectorDefectSynced { Id = defect, SyncStatus = SyncStatus.InProgress, Key = "BUG-7", ExternalUrl = "https://tracker/BUG-7" });
        await handler.Handle(new ConnectorDefectSynced { Id = defect, SyncStatus = SyncStatus.InProgress, Key = "BUG-8", ExternalUrl = "https://tracker/BUG-8" });

        Assert.Equal(SyncStatus.InProgress, (await defects.GetAsync(defect)).SyncStatus);
        var link = await defects.GetConnectorDefectByDefectIdAsync(defect);
        Assert.Equal(("BUG-7", "https://tracker/BUG-7"), (link.ExternalKey, link.ExternalLink));
    }

    [Fact]
    public async Task A_defect_being_synced_takes_the_final_status_that_follows()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var defects = host.Get<IDefectService>();
        var defect = (await defects.CreateAsync(new CreateDefect { ProjectId = project, Name = "Card refused" })).Id;
        var handler = Handler<ConnectorDefectHandler>(host);

        await handler.Handle(new ConnectorDefectSynced { Id = defect, SyncStatus = SyncStatus.InProgress, Key = "BUG-7", ExternalUrl = "https://tracker/BUG-7" });
        await handler.Handle(new ConnectorDefectSynced { Id = defect, SyncStatus = SyncStatus.Success, Key = "BUG-7", ExternalUrl = "https://tracker/BUG-7" });

        Assert.Equal(SyncStatus.Success, (await defects.GetAsync(defect)).SyncStatus);
    }

    [Fact]
    public async Task A_capability_change_sent_by_a_connector_is_applied_to_it()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var connector = (await host.Get<IConnectorService>().CreateAsync(new CreateConnector { ProjectId = project, Name = "tracker", Type = "Jira", Capabilities = new Capabilities() })).Id;

        await Handler<ConnectorProcessManager>(host).Handle(new UpdateConnectorCapabilities { Id = connector, SyncRequirements = true, SyncTestCases = true, UpdateMode = UpdateMode.OnUpdateConfiguration });

        using var scope = host.Provider.CreateScope();
        var capabilities = await scope.ServiceProvider.GetRequiredService<IConnectorService>().GetCapabilitiesByIdAsync(connector);
        Assert.Equal((true, true, false), (capabilities.SyncRequirements, capabilities.SyncTestCases, capabilities.SyncDefects));
    }

    [Fact]
    public async Task A_connector_whose_new_configuration_would_be_a_second_defect_connector_is_removed_and_refused()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var connectors = host.Get<IConnectorService>();
        await connectors.CreateAsync(new CreateConnector { ProjectId = project, Name = "bugs", Type = "Jira", Capabilities = new Capabilities { SyncDefects = true } });
        var second = (await connectors.CreateAsync(new CreateConnector { ProjectId = project, Name = "issues", Type = "Jira", Capabilities = new Capabilities() })).Id;
        var deleted = HandlersTests.Watch<ConnectorDeleted>(host);

        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => Handler<ConnectorProcessManager>(host).Handle(
            new UpdateConnectorCapabilities { Id = second, SyncDefects = true, UpdateMode = UpdateMode.OnCreateConfiguration }));

        using var scope = host.Provider.CreateScope();
        Assert.Equal(new[] { "bugs" }, (await scope.ServiceProvider.GetRequiredService<IConnectorService>().GetAllByProjectIdAsync(project)).Select(c => c.Name));
        Assert.Equal(second, Assert.Single(deleted()).Id);
    }
}
