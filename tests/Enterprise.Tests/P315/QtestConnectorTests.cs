using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.Infrastructure;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.Qtest.Connector;
using UiPath.TestManagementHub.Qtest.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Qtest.Connector.Controllers;
using UiPath.TestManagementHub.Qtest.Connector.Domain;
using UiPath.TestManagementHub.Qtest.Connector.Handlers;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Persistence;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using CreateConnectorDefect = UiPath.TestManagementHub.Connectors.ConnectorContract.Commands.CreateConnectorDefect;
using TestExecutionDto = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.TestExecutionDto;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using Xunit;

namespace Enterprise.Tests.P315;

public class QtestConnectorTests
{
    private const string Bug = "{\"Id\":21,\"Name\":\"Bug\"}";
    private const string Feature = "[{\"Id\":11,\"Name\":\"Feature\"}]";

    private static async Task<QtestConnectionEntity> AddConnectionAsync(QtestTestHost host, string defectType = Bug, string requirementTypes = Feature, bool manageTestCases = false)
    {
        using var scope = host.Provider.CreateScope();
        var db = host.Get<QtestConnectorDbContext>(scope);
        var entity = new QtestConnectionEntity
        {
            Id = Guid.NewGuid(), ServerUrl = host.QtestUrl ?? "http://127.0.0.1:1", Username = "ann", Password = "terces", ProjectId = "7", TmProjectId = host.ProjectId,
            Token = Guid.NewGuid().ToString(), DefectType = defectType, RequirementTypes = requirementTypes, ManageTestCasesInQTest = manageTestCases, TenantId = host.TenantId,
        };
        db.Connections.Add(entity);
        await db.SaveChangesAsync();
        return entity;
    }

    private static async Task<T> AddAsync<T>(QtestTestHost host, T entity) where T : class
    {
        using var scope = host.Provider.CreateScope();
        var db = host.Get<QtestConnectorDbContext>(scope);
        db.Add(entity);
        await db.SaveChangesAsync();
        return entity;
    }

    private static T Read<T>(QtestTestHost host, Func<QtestConnectorDbContext, T> query)
    {
        using var scope = host.Provider.CreateScope();
        return query(host.Get<QtestConnectorDbContext>(scope));
    }

    private static T Create<T>(QtestTestHost host, IServiceScope scope) => ActivatorUtilities.CreateInstance<T>(scope.ServiceProvider, host.TaskService);

    /// <summary>
    /// The initializer hands the host the connector's handlers, its defect command under the
    /// connector's name, its task handlers, mapping profiles, context, task table and token policy.
    /// </summary>
    [Fact]
    public void Plugin_registers_its_handlers_tasks_and_storage_with_the_host()
    {
        var builder = new TestPluginBuilder(new ServiceCollection(), new DbContextOptionsBuilder().Options);
        new QtestPluginInitializer().Initialize(builder);

        Assert.Equal(typeof(QtestDefectHandler), builder.CommandHandlers["qTest"]);
        Assert.Equal(9, builder.EventHandlers.Count);
        Assert.Contains((typeof(OrchestratorTestExecutionSynchronized), typeof(QtestOrchestratorHandler)), builder.EventHandlers);
        Assert.Equal(new[] { typeof(QtestCreateDefectBackgroundTaskHandler), typeof(QtestUpdateAutomationBackgroundTaskHandler), typeof(QtestOrchestratorBackgroundTaskHandler) }, builder.TaskHandlers);
        Assert.All(builder.BackgroundTasks, t => Assert.Equal((typeof(QtestBackgroundTask), "BackgroundTasks", "tmqtest"), t));
        Assert.Equal(("QtestTokenValid", typeof(QtestConnectorController).Assembly), (builder.TokenPolicies.Single().Policy, builder.ControllerAssemblies.Single()));
        Assert.Equal(6, builder.Profiles.Count);
    }

    [Fact]
    public void Configuration_form_lists_its_fields_in_display_order_and_all_syncs_start_on()
    {
        var connector = new QtestConnector();
        var fields = connector.GetDefaultConfiguration().ToList();

        Assert.Equal(new[] { "serverUrl", "projectId", "username", "password", "defectType", "requirementType", "manageTestCasesInQtest" }, fields.Select(f => f.Key));
        Assert.Equal(("Server Url", "Defect Type"), (fields[0].DisplayName, fields[4].DisplayName));
        Assert.Equal(("None", "No"), (((QtestFieldTypeDto)fields[4].DefaultValue).Name, fields[6].DefaultValue));
        var capabilities = connector.GetDefaultCapabilities();
        Assert.True(capabilities.SyncRequirements && capabilities.SyncDefects && capabilities.SyncTestCases && capabilities.SyncExecutions);
        Assert.Equal(("qTest", ConnectorType.Qtest), (connector.Name, connector.ConnectorType));
    }

    /// <summary>
    /// A qTest connector made in the app gets a connection with the form's defaults in the tenant;
    /// other connector types are left alone; deleting it removes the connection with its links,
    /// suites and runs.
    /// </summary>
    [Fact]
    public async Task Connector_created_in_the_app_gets_a_connection_with_the_defaults_until_it_is_deleted()
    {
        await using var host = new QtestTestHost();
        var id = Guid.NewGuid();
        using (host.AsTenant())
        using (var scope = host.Provider.CreateScope())
        {
            var handler = host.Get<QtestConnectionHandler>(scope);
            await handler.Handle(new ConnectorCreated { Id = Guid.NewGuid(), Type = "Jira", ProjectId = host.ProjectId });
            await handler.Handle(new ConnectorCreated { Id = id, Type = "qTest", ProjectId = host.ProjectId });
        }

        var connection = Read(host, db => db.Connections.IgnoreQueryFilters().Single());
        Assert.Equal((id, host.TenantId, host.ProjectId), (connection.Id, connection.TenantId, connection.TmProjectId));
        Assert.Equal(("{\"Id\":-1,\"Name\":\"None\"}", "[]", false), (connection.DefectType, connection.RequirementTypes, connection.ManageTestCasesInQTest));
        Assert.False(string.IsNullOrEmpty(connection.Token));

        await AddAsync(host, new QtestRequirementEntity { ConnectionId = id, QtestId = 3, TmProjectId = host.ProjectId, TenantId = host.TenantId });
        await AddAsync(host, new QtestTestExecutionEntity { ConnectionId = id, QtestTestSuiteId = 50, TmTestExecutionId = Guid.NewGuid(), TenantId = host.TenantId });
        await AddAsync(host, new QtestTestCaseLogEntity { ConnectionId = id, TmTestCaseId = Guid.NewGuid(), TmTestExecutionId = Guid.NewGuid(), VariationId = "", TenantId = host.TenantId });
        using (host.AsTenant())
        using (var scope = host.Provider.CreateScope())
        {
            await host.Get<QtestConnectionHandler>(scope).Handle(new ConnectorDeleted { Id = id, Type = "qTest" });
        }

        Assert.Equal((0, 0, 0, 0), Read(host, db => (db.Connections.IgnoreQueryFilters().Count(), db.Requirements.IgnoreQueryFilters().Count(),
            db.TestExecutions.IgnoreQueryFilters().Count(), db.TestCaseLogs.IgnoreQueryFilters().Count())));
        Assert.Equal(Guid.Empty, Assert.Single(host.Messages<ConnectorRequirementsDeleted>()).Ids.Single());
    }

    private static QtestConnectorController Controller(QtestTestHost host, IServiceScope scope) => ActivatorUtilities.CreateInstance<QtestConnectorController>(scope.ServiceProvider);

    private static JObject Form(QtestTestHost host, string password, string defectType = "Bug", bool requirements = true, string manage = "No") => JObject.FromObject(new
    {
        serverUrl = host.QtestUrl, username = "ann", password, projectId = "7",
        defectType = new { id = defectType == "None" ? -1 : 21, name = defectType },
        requirementType = requirements ? new object[] { new { id = 11, name = "Feature" } } : new object[0],
        manageTestCasesInQtest = manage,
    });

    /// <summary>
    /// Saving the form signs in, checks the project and the webhook rights on the server, stores
    /// the password protected with the tokens, tells the app which syncs the connection offers and
    /// swaps the test case webhook for the requirements one; a later save with the masked password
    /// keeps the stored one; reading masks it; deleting clears the settings.
    /// </summary>
    [Fact]
    public async Task Configuration_is_checked_against_the_server_stored_and_registers_the_requirements_webhook()
    {
        await using var host = new QtestTestHost();
        var connection = await AddConnectionAsync(host);
        var old = $"UiPath_Webhook_testcases_{connection.Id}";
        await host.ServeQtestAsync((method, path) => (method, path) switch
        {
            ("GET", "/api/v3/projects/7") => (200, "{\"id\":7}"),
            ("GET", "/api/v3/webhooks") => (200, $"[{{\"id\":5,\"name\":\"{old}\"}},{{\"id\":6,\"name\":\"someone else's\"}}]"),
            _ => (200, "{}"),
        });
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();
        var form = Form(host, "secret");
        form["serverUrl"] = host.QtestUrl;

        var saved = (OkObjectResult)(await Controller(host, scope).UpdateConfiguration(connection.Id, form)).Result;
        form["password"] = "***";
        await Controller(host, scope).CreateConfiguration(connection.Id, form);

        Assert.Equal("***", ((IEnumerable<FormFieldDto>)saved.Value).Single(f => f.Key == "password").DefaultValue);
        var stored = Read(host, db => db.Connections.IgnoreQueryFilters().Single());
        Assert.Equal(("terces", "A1", "R1"), (stored.Password, stored.AccessToken, stored.RefreshToken));
        Assert.All(host.Requests("POST", "/oauth/token"), r => Assert.Contains("password=secret", r.Body));
        var capabilities = host.Messages<UpdateConnectorCapabilities>();
        Assert.Equal(2, capabilities.Count);
        Assert.Equal((connection.Id, UpdateMode.CreateOrUpdate, true, true, false, false), (capabilities[0].Id, capabilities[0].UpdateMode, capabilities[0].SyncDefects,
            capabilities[0].SyncRequirements, capabilities[0].SyncTestCases, capabilities[0].SyncExecutions));
        Assert.Equal(new[] { "/api/v3/webhooks/5", "/api/v3/webhooks/5" }, host.Requests("DELETE", "/").Select(r => r.PathAndQuery));
        var webhook = JObject.Parse(host.Requests("POST", "/api/v3/webhooks").Last().Body);
        Assert.Equal(($"UiPath_Webhook_requirements_{connection.Id}", $"https://tmh.example/tenant/api/qtestconnector/{stored.Token}/requirements"),
            ((string)webhook["name"], (string)webhook["url"]));
        Assert.Equal(new[] { "requirement_created", "requirement_updated", "requirement_deleted" }, webhook["events"].ToObject<string[]>());
        Assert.Equal("Bearer A1", host.Requests("GET", "/api/v3/projects/7")[0].Authorization);

        var read = (OkObjectResult)(await Controller(host, scope).GetConfiguration(connection.Id)).Result;
        var fields = ((IEnumerable<FormFieldDto>)read.Value).ToDictionary(f => f.Key);
        Assert.Equal((host.QtestUrl, "***", "No"), (fields["serverUrl"].DefaultValue, fields["password"].DefaultValue, fields["manageTestCasesInQtest"].DefaultValue));

        Assert.IsType<NoContentResult>(await Controller(host, scope).DeleteConfiguration(connection.Id));
        var cleared = Read(host, db => db.Connections.IgnoreQueryFilters().Single());
        Assert.Equal(("", "", "", "{\"Id\":-1,\"Name\":\"None\"}", "[]"), (cleared.ServerUrl, cleared.Password, cleared.Token, cleared.DefectType, cleared.RequirementTypes));
    }

    /// <summary>
    /// With test cases managed in qTest, the connection syncs test cases and executions only,
    /// listens to test case changes and gets the automation field made once.
    /// </summary>
    [Fact]
    public async Task Configuration_managing_test_cases_registers_their_webhook_and_makes_the_automation_field()
    {
        await using var host = new QtestTestHost();
        var connection = await AddConnectionAsync(host);
        await host.ServeQtestAsync((method, path) => (method, path) switch
        {
            ("GET", "/api/v3/webhooks") => (200, "[]"),
            ("GET", "/api/v3/projects/7/settings/test-cases/fields") => (200, "[{\"id\":1,\"label\":\"Priority\"}]"),
            _ => (200, "{}"),
        });
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();

        await Controller(host, scope).UpdateConfiguration(connection.Id, Form(host, "secret", defectType: "None", requirements: false, manage: "Yes"));

        var capabilities = Assert.Single(host.Messages<UpdateConnectorCapabilities>());
        Assert.Equal((false, false, true, true), (capabilities.SyncDefects, capabilities.SyncRequirements, capabilities.SyncTestCases, capabilities.SyncExecutions));
        Assert.EndsWith("/testcases", (string)JObject.Parse(Assert.Single(host.Requests("POST", "/api/v3/webhooks")).Body)["url"]);
        var field = JObject.Parse(Assert.Single(host.Requests("POST", "/api/v3/projects/7/settings/test-cases/fields")).Body);
        Assert.Equal(("UiPath Automation", 1), ((string)field["label"], (int)field["data_type"]));
        Assert.True(Read(host, db => db.Connections.IgnoreQueryFilters().Single().ManageTestCasesInQTest));
    }

    /// <summary>
    /// A form that syncs nothing is refused before the server is asked; wrong credentials, missing
    /// webhook rights and an unknown project are told apart; nothing is stored in either case.
    /// </summary>
    [Fact]
    public async Task Configuration_syncing_nothing_or_refused_by_the_server_is_not_stored()
    {
        await using var host = new QtestTestHost();
        var status = 401;
        await host.ServeQtestAsync((method, path) => path == "/api/v3/projects/7" ? (status, "{}") : (200, "[]"));
        var connection = await AddConnectionAsync(host);
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();

        var refused = await Assert.ThrowsAsync<CustomValidationException>(() => Controller(host, scope).UpdateConfiguration(connection.Id, Form(host, "secret", defectType: "None", requirements: false)));
        var noDefectType = Form(host, "secret");
        noDefectType.Remove("defectType");
        await Assert.ThrowsAsync<CustomValidationException>(() => Controller(host, scope).UpdateConfiguration(connection.Id, noDefectType));
        Assert.Empty(host.QtestRequests);
        var messages = new List<string>();
        foreach (var code in new[] { 401, 403, 404 })
        {
            status = code;
            messages.Add((await Assert.ThrowsAsync<ConnectorConfigurationException>(() => Controller(host, scope).UpdateConfiguration(connection.Id, Form(host, "secret")))).Message);
        }

        Assert.NotEmpty(refused.Data);
        Assert.Equal(new[] { ErrorCodes.Validation_Qtest_Wrong_Username_Or_Password, ErrorCodes.Validation_Qtest_ForbiddenOperation_Register_Webhooks, ErrorCodes.ResponseError_Qtest_Project_Not_Found }, messages);
        Assert.Equal(("terces", null), Read(host, db => db.Connections.IgnoreQueryFilters().Select(c => new { c.Password, c.AccessToken }).AsEnumerable().Select(c => (c.Password, c.AccessToken)).Single()));
        Assert.Empty(host.Messages<UpdateConnectorCapabilities>());
    }

    /// <summary>
    /// The form's type lists are the allowed values of the project's "Type" fields, read with the
    /// stored password when the form sends the mask.
    /// </summary>
    [Fact]
    public async Task Field_types_are_read_from_the_server_with_the_stored_password_behind_the_mask()
    {
        await using var host = new QtestTestHost();
        await host.ServeQtestAsync((method, path) => path switch
        {
            "/api/v3/projects/7/settings/requirements/fields" => (200, "[{\"id\":3,\"label\":\"Type\"}]"),
            "/api/v3/projects/7/settings/defects/fields" => (200, "[{\"id\":4,\"label\":\"Summary\"},{\"id\":5,\"label\":\"Type\"}]"),
            "/api/v3/projects/7/settings/requirements/fields/3/allowed-values" => (200, "[{\"value\":11,\"label\":\"Feature\"}]"),
            "/api/v3/projects/7/settings/defects/fields/5/allowed-values" => (200, "[{\"value\":21,\"label\":\"Bug\"},{\"value\":22,\"label\":\"Task\"}]"),
            _ => (404, "{}"),
        });
        var connection = await AddConnectionAsync(host);
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();

        var result = await Controller(host, scope).GetFieldTypes(new FetchFieldTypesFromQtest { ConnectionId = connection.Id, ServerUrl = "http://elsewhere", Username = "bob", Password = "***", ProjectId = "7" });

        var types = (QtestFieldTypesDto)((OkObjectResult)result.Result).Value;
        Assert.Equal(new[] { (11, "Feature") }, types.Requirements.Select(t => (t.Id, t.Name)));
        Assert.Equal(new[] { (21, "Bug"), (22, "Task") }, types.Defects.Select(t => (t.Id, t.Name)));
        Assert.All(host.Requests("POST", "/oauth/token"), r => Assert.Contains("username=ann&password=secret", r.Body));
    }

    private static JObject Webhook(string eventType, string kind, int id, int projectId = 7) =>
        JObject.FromObject(new Dictionary<string, object> { ["event_type"] = eventType, [kind] = new { id, project_id = projectId } });

    private static string Requirement(int id, string type) =>
        $"{{\"id\":{id},\"name\":\"Login\",\"description\":\"Users sign in\",\"web_url\":\"https://qtest/r/{id}\",\"properties\":[{{\"field_id\":3,\"field_value\":\"{type}\"}}]}}";

    /// <summary>
    /// Requirement webhooks of a connection with the requirement capability bring requirements of
    /// a chosen type as new requirements, then as updates of the linked one, and a deletion as a
    /// deleted requirement; other types, other projects and connections without the capability
    /// change nothing, and a failing call is still answered.
    /// </summary>
    [Fact]
    public async Task Requirement_webhooks_bring_requirements_of_the_chosen_types_into_the_app()
    {
        await using var host = new QtestTestHost();
        await host.ServeQtestAsync((method, path) => path switch
        {
            "/api/v3/projects/7/requirements/30" => (200, Requirement(30, "11")),
            "/api/v3/projects/7/requirements/31" => (200, Requirement(31, "12")),
            "/api/v3/projects/7/settings/requirements/fields" => (200, "[{\"id\":3,\"label\":\"Type\"}]"),
            _ => (404, "{}"),
        });
        var connection = await AddConnectionAsync(host);
        var controller = ActivatorUtilities.CreateInstance<QtestWebhookController>(host.Provider);

        Assert.IsType<NoContentResult>(await controller.Requirements(connection.Token, Webhook("requirement_created", "requirement", 30)));
        host.CapableConnections.Add(connection.Id);
        using var tenant = host.AsTenant();
        Assert.IsType<OkResult>(await controller.Requirements(connection.Token, Webhook("requirement_created", "requirement", 30)));
        await controller.Requirements(connection.Token, Webhook("requirement_updated", "requirement", 30));
        await controller.Requirements(connection.Token, Webhook("requirement_created", "requirement", 31));
        await controller.Requirements(connection.Token, Webhook("requirement_created", "requirement", 30, projectId: 8));
        Assert.IsType<NoContentResult>(await controller.Requirements(connection.Token, new JObject { ["event_type"] = "requirement_created" }));

        var created = Assert.Single(host.Messages<ConnectorRequirementCreated>());
        var link = Read(host, db => db.Requirements.IgnoreQueryFilters().Single());
        Assert.Equal(("Login", "https://qtest/r/30", host.ProjectId, link.Id), (created.Name, created.ForeignReference, created.ProjectId, created.ConnectorRequirementId));
        Assert.Equal((30, connection.Id, "https://qtest/r/30"), (link.QtestId, link.ConnectionId, link.QtestRequirementUrl));
        Assert.Equal(link.Id, Assert.Single(host.Messages<ConnectorRequirementUpdated>()).ConnectorRequirementId);
        Assert.Equal((connection.Id, CapabilityType.Requirement), ((Guid)host.Capabilities.Calls[^1].Args[0], (CapabilityType)host.Capabilities.Calls[^1].Args[1]));

        await controller.Requirements(connection.Token, Webhook("requirement_deleted", "requirement", 30));
        Assert.Equal(link.Id, Assert.Single(host.Messages<ConnectorRequirementDeleted>()).ConnectorRequirementId);
        Assert.Equal(0, Read(host, db => db.Requirements.IgnoreQueryFilters().Count()));
    }

    /// <summary>
    /// Test case webhooks of a connection with the test case capability bring a new qTest test case
    /// into the app, an update of a linked one as its update, and a deletion as a deleted test case.
    /// </summary>
    [Fact]
    public async Task Test_case_webhooks_bring_qtest_test_cases_into_the_app()
    {
        await using var host = new QtestTestHost();
        await host.ServeQtestAsync((method, path) => path == "/api/v3/projects/7/test-cases/40"
            ? (200, "{\"id\":40,\"name\":\"Checkout\",\"description\":\"Pay\",\"web_url\":\"https://qtest/t/40\"}")
            : (404, "{}"));
        var connection = await AddConnectionAsync(host, manageTestCases: true);
        host.CapableConnections.Add(connection.Id);
        var controller = ActivatorUtilities.CreateInstance<QtestWebhookController>(host.Provider);
        var received = new Received();
        host.Provider.GetRequiredService<UiPath.TestManagementHub.SimpleServiceBus.ISimpleServiceBus>().Subscribe<ConnectorTestCaseCreated>(received);
        host.Provider.GetRequiredService<UiPath.TestManagementHub.SimpleServiceBus.ISimpleServiceBus>().Subscribe<ConnectorTestCaseUpdated>(received);
        using var tenant = host.AsTenant();

        await controller.TestCase(connection.Token, Webhook("testcase_created", "testcase", 40));
        var link = Read(host, db => db.TestCases.IgnoreQueryFilters().Single());
        await controller.TestCase(connection.Token, Webhook("testcase_updated", "testcase", 40));
        await controller.TestCase(connection.Token, Webhook("testcase_deleted", "testcase", 40));

        var created = Assert.IsType<ConnectorTestCaseCreated>(received.Messages[0]);
        Assert.Equal(("Checkout", "Pay", "https://qtest/t/40", link.Id), (created.Name, created.Description, created.ForeignReference, created.ConnectorTestCaseId));
        Assert.Equal((40, Guid.Empty), (link.QtestId, link.TmTestCaseId));
        var updated = Assert.IsType<ConnectorTestCaseUpdated>(received.Messages[1]);
        Assert.Equal(("Checkout", link.Id, 2), (updated.Name, updated.ConnectorTestCaseId, received.Messages.Count));
        Assert.Equal(link.Id, Assert.Single(host.Messages<ConnectorTestCaseDeleted>()).ConnectorTestCaseId);
        Assert.Equal(0, Read(host, db => db.TestCases.IgnoreQueryFilters().Count()));
        Assert.Equal(CapabilityType.TestCase, (CapabilityType)host.Capabilities.Calls[0].Args[1]);
    }

    /// <summary>
    /// The app's own handlers of the test case events, which receive them by their type.
    /// </summary>
    private sealed class Received : UiPath.TestManagementHub.Common.Messaging.ISubscriber<ConnectorTestCaseCreated>, UiPath.TestManagementHub.Common.Messaging.ISubscriber<ConnectorTestCaseUpdated>
    {
        public List<object> Messages { get; } = new();

        public Task Handle(ConnectorTestCaseCreated message) => Add(message);

        public Task Handle(ConnectorTestCaseUpdated message) => Add(message);

        private Task Add(object message)
        {
            Messages.Add(message);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// A requirement made in the app from a qTest requirement is linked to it; deleting or
    /// unlinking it there drops the link, while events of other requirements change nothing.
    /// </summary>
    [Fact]
    public async Task Requirement_events_of_the_app_link_and_drop_the_qtest_requirements()
    {
        await using var host = new QtestTestHost();
        var connection = await AddConnectionAsync(host);
        var requirement = await AddAsync(host, new QtestRequirementEntity { ConnectionId = connection.Id, QtestId = 30, TmProjectId = host.ProjectId, TenantId = host.TenantId });
        var other = await AddAsync(host, new QtestRequirementEntity { ConnectionId = connection.Id, QtestId = 31, TmProjectId = host.ProjectId, TenantId = host.TenantId });
        var tmRequirement = Guid.NewGuid();
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();
        var handler = host.Get<QtestRequirementHandler>(scope);

        await handler.Handle(new RequirementCreated { Id = Guid.NewGuid() });
        await handler.Handle(new RequirementCreated { Id = tmRequirement, ConnectorRequirementId = requirement.Id });
        Assert.Equal(tmRequirement, Read(host, db => db.Requirements.IgnoreQueryFilters().Single(r => r.Id == requirement.Id).TmRequirementId));

        await handler.Handle(new RequirementDeleted { Id = tmRequirement, ConnectorRequirementId = requirement.Id });
        await handler.Handle(new RequirementUnlinked { Id = Guid.NewGuid(), ConnectorRequirementId = Guid.Empty });

        Assert.Equal(new[] { other.Id }, Read(host, db => db.Requirements.IgnoreQueryFilters().Select(r => r.Id).ToList()));
    }

    /// <summary>
    /// A test case made in the app from a qTest one is linked to it; a change of its automation
    /// queues the update of the qTest automation field, an update without one queues nothing, and
    /// deleting an automated one drops the link and queues the clearing of the field.
    /// </summary>
    [Fact]
    public async Task Test_case_events_of_the_app_link_the_case_and_queue_automation_updates()
    {
        await using var host = new QtestTestHost();
        var connection = await AddConnectionAsync(host, manageTestCases: true);
        var testCase = await AddAsync(host, new QtestTestCaseEntity { ConnectionId = connection.Id, QtestId = 40, TmProjectId = host.ProjectId, TenantId = host.TenantId });
        var tmTestCase = Guid.NewGuid();
        var automation = Guid.NewGuid();
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();
        var handler = Create<QtestTestCaseHandler>(host, scope);

        await handler.Handle(new TestCaseCreated { Id = tmTestCase, ConnectorTestCaseId = testCase.Id });
        await handler.Handle(new TestCaseUpdated { Id = tmTestCase, AutomationId = automation, AutomationProjectName = "Shop", AutomationTestCaseName = "Pay" });
        await handler.Handle(new TestCaseUpdated { Id = tmTestCase, AutomationId = automation, Name = "renamed" });
        Assert.Equal((tmTestCase, automation), Read(host, db => db.TestCases.IgnoreQueryFilters().Select(t => new { t.TmTestCaseId, t.AutomationId }).AsEnumerable().Select(t => (t.TmTestCaseId, t.AutomationId.Value)).Single()));
        await handler.Handle(new TestCaseDeleted { Id = tmTestCase, ConnectorTestCaseId = testCase.Id });

        Assert.Equal(0, Read(host, db => db.TestCases.IgnoreQueryFilters().Count()));
        Assert.Equal(2, host.Tasks.Tasks.Count);
        Assert.All(host.Tasks.Tasks, t => Assert.Equal((QtestUpdateAutomationBackgroundTaskHandler.HandlerName, host.TenantId), (t.HandlerType, t.TenantId)));
        var set = JObject.Parse(host.Tasks.Tasks[0].Arguments);
        Assert.Equal((40, connection.Id, automation, "Shop"), ((int)set["TestCaseQtestId"], (Guid)set["ConnectionId"], (Guid)set["AutomationId"], (string)set["AutomationProjectName"]));
        Assert.Equal(JTokenType.Null, JObject.Parse(host.Tasks.Tasks[1].Arguments)["AutomationId"].Type);
    }

    /// <summary>
    /// The automation task writes the assignment, or its clearing, into the test case's automation
    /// field (named by the connector); without that field in the project nothing is written, and a connection
    /// that is gone ends the task.
    /// </summary>
    [Fact]
    public async Task Automation_task_writes_the_automation_into_the_qtest_field()
    {
        await using var host = new QtestTestHost();
        var withField = true;
        await host.ServeQtestAsync((method, path) => path == "/api/v3/projects/7/settings/test-cases/fields"
            ? (200, withField ? "[{\"id\":9,\"label\":\"UiPath Automation\"}]" : "[]")
            : (200, "{\"id\":40}"));
        var connection = await AddConnectionAsync(host, manageTestCases: true);
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();
        var task = host.Get<QtestUpdateAutomationBackgroundTaskHandler>(scope);

        var assigned = await task.ExecuteAsync(new QtestUpdateAutomationBackgroundTaskArgs { ConnectionId = connection.Id, TestCaseQtestId = 40, AutomationId = Guid.NewGuid(), AutomationProjectName = "Shop", AutomationTestCaseName = "Pay" }, new QtestBackgroundTask());
        await task.ExecuteAsync(new QtestUpdateAutomationBackgroundTaskArgs { ConnectionId = connection.Id, TestCaseQtestId = 40 }, new QtestBackgroundTask());
        withField = false;
        await task.ExecuteAsync(new QtestUpdateAutomationBackgroundTaskArgs { ConnectionId = connection.Id, TestCaseQtestId = 40 }, new QtestBackgroundTask());
        var gone = await task.ExecuteAsync(new QtestUpdateAutomationBackgroundTaskArgs { ConnectionId = Guid.NewGuid(), TestCaseQtestId = 40 }, new QtestBackgroundTask());

        Assert.True(assigned.IsCompletedSuccessfully && gone.IsCompletedSuccessfully);
        var writes = host.Requests("PUT", "/api/v3/projects/7/test-cases/40").Select(r => JObject.Parse(r.Body)["properties"].Single()).ToList();
        Assert.Equal(2, writes.Count);
        Assert.Equal(9, (int)writes[0]["field_id"]);
        Assert.Equal("Automation has been assigned. Open UiPath Studio to update.\nProject: Shop\nTest Case: Pay\n", ((string)writes[0]["field_value"]).Replace("\r", ""));
        Assert.StartsWith("No automation assigned.", (string)writes[1]["field_value"]);
    }

    /// <summary>
    /// A defect command queues the creation for the background under the caller's tenant and
    /// correlation, and reports the defect as in progress at once.
    /// </summary>
    [Fact]
    public async Task Defect_command_queues_its_creation_and_reports_it_in_progress()
    {
        await using var host = new QtestTestHost();
        var correlationId = Guid.NewGuid();
        var defectId = Guid.NewGuid();
        using (host.Accessor.SetScoped(c => c.WithTenant(host.TenantId, "acme").WithCorrelationId(correlationId)))
        using (var scope = host.Provider.CreateScope())
        {
            await Create<QtestDefectHandler>(host, scope).Handle(new CreateConnectorDefect { Id = defectId, ProjectId = host.ProjectId, Name = "Login fails", LinkedRequirements = new[] { Guid.NewGuid() } });
        }

        var task = Assert.Single(host.Tasks.Tasks);
        Assert.Equal((correlationId, host.TenantId), (task.CorrelationId, task.TenantId));
        Assert.Equal(defectId, JObject.Parse(task.Arguments)["TmDefectId"].ToObject<Guid>());
        var synced = Assert.Single(host.Messages<ConnectorDefectSynced>());
        Assert.Equal((defectId, SyncStatus.InProgress), (synced.Id, synced.SyncStatus));
    }

    private static async Task<(ConnectorDefectSynced Synced, QtestConnectionEntity Connection)> CreateDefectAsync(QtestTestHost host, Func<string, string, (int, string)> qtest)
    {
        await host.ServeQtestAsync(qtest);
        var connection = await AddConnectionAsync(host);
        var linked = Guid.NewGuid();
        await AddAsync(host, new QtestRequirementEntity { ConnectionId = connection.Id, QtestId = 30, TmRequirementId = linked, QtestRequirementUrl = "https://qtest/r/30", TmProjectId = host.ProjectId, TenantId = host.TenantId });
        await AddAsync(host, new QtestRequirementEntity { ConnectionId = Guid.NewGuid(), QtestId = 31, TmRequirementId = linked, QtestRequirementUrl = "https://qtest/r/31", TmProjectId = host.ProjectId, TenantId = host.TenantId });
        host.CapableConnections.Add(connection.Id);
        host.Attachments.Add(new AttachmentContentDto { FileName = "log.txt", ContentType = "text/plain", Base64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("trace")) });

        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();
        var result = await host.Get<QtestCreateDefectBackgroundTaskHandler>(scope).ExecuteAsync(new QtestCreateDefectBackgroundTaskArgs
        {
            Name = "Login fails", Description = "Steps", TmDefectId = Guid.NewGuid(), TmProjectId = host.ProjectId, TmTestCaseLogId = Guid.NewGuid(), LinkedTmRequirements = new[] { linked },
        }, new QtestBackgroundTask { CorrelationId = Guid.NewGuid(), TenantId = host.TenantId });

        Assert.True(result.IsCompletedSuccessfully);
        return (Assert.Single(host.Messages<ConnectorDefectSynced>()), connection);
    }

    /// <summary>
    /// The queued task creates the defect of the connection's type in the project's defect
    /// connection, uploads the log, names the linked requirements of the same connection in a
    /// comment and reports the defect.
    /// </summary>
    [Fact]
    public async Task Defect_task_creates_the_defect_uploads_the_attachments_and_names_the_requirements()
    {
        await using var host = new QtestTestHost();

        var (synced, _) = await CreateDefectAsync(host, (method, path) => path switch
        {
            "/api/v3/projects/7/settings/defects/fields" => (200, "[{\"id\":4,\"label\":\"Summary\"},{\"id\":5,\"label\":\"Description\"},{\"id\":6,\"label\":\"Type\"}]"),
            "/api/v3/projects/7/defects" => (200, "{\"id\":80,\"pid\":\"DF-80\",\"web_url\":\"https://qtest/d/80\"}"),
            _ => (200, "{}"),
        });

        Assert.Equal((SyncStatus.Success, "DF-80", "https://qtest/d/80"), (synced.SyncStatus, synced.Key, synced.ExternalUrl));
        var properties = JObject.Parse(host.Requests("POST", "/api/v3/projects/7/defects")[0].Body)["properties"].Select(p => ((int)p["field_id"], (string)p["field_value"])).ToList();
        Assert.Equal((4, "Login fails"), properties[0]);
        Assert.Equal((6, "21"), properties[2]);
        var upload = Assert.Single(host.Requests("POST", "/api/v3/projects/7/defects/80/blob-handles"));
        Assert.Equal("trace", upload.Body);
        var comment = (string)JObject.Parse(Assert.Single(host.Requests("POST", "/api/v3/projects/7/defects/80/comments")).Body)["content"];
        Assert.Equal("Affected Requirements\n1. https://qtest/r/30\n", comment.Replace("\r", ""));
        Assert.Equal((CapabilityType.Defect, host.ProjectId, "qTest"), ((CapabilityType)host.Capabilities.Calls[0].Args[0], (Guid)host.Capabilities.Calls[0].Args[1], (string)host.Capabilities.Calls[0].Args[2]));
    }

    [Fact]
    public async Task Defect_task_reports_a_failure_when_qtest_refuses_the_defect()
    {
        await using var host = new QtestTestHost();

        var (synced, _) = await CreateDefectAsync(host, (method, path) => path.EndsWith("/fields") ? (200, "[]") : (422, "{}"));

        Assert.Equal((SyncStatus.Failed, null), (synced.SyncStatus, synced.Key));
    }

    /// <summary>
    /// An execution synchronized from the orchestrator queues its qTest sync, one per execution.
    /// </summary>
    [Fact]
    public async Task Orchestrator_execution_queues_one_sync_per_execution()
    {
        await using var host = new QtestTestHost();
        var execution = Guid.NewGuid();
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();
        var handler = Create<QtestOrchestratorHandler>(host, scope);

        var correlationId = Guid.NewGuid();
        await handler.Handle(new OrchestratorTestExecutionSynchronized { TestExecutionId = execution, ProjectId = host.ProjectId, CorrelationId = correlationId });

        var task = Assert.Single(host.Tasks.Tasks);
        Assert.Equal((QtestOrchestratorBackgroundTaskHandler.HandlerName, execution.ToString(), host.TenantId, correlationId), (task.HandlerType, task.DeduplicationScope, task.TenantId, task.CorrelationId));
        Assert.Equal(host.ProjectId, (Guid)JObject.Parse(task.Arguments)["TmProjectId"]);
    }

    private static string Versions(params (int VersionId, string Version)[] versions) =>
        new JArray(versions.Select(v => new JObject { ["id"] = 40, ["name"] = "Checkout", ["test_case_version_id"] = v.VersionId, ["version"] = v.Version })).ToString();

    /// <summary>
    /// Syncing an execution puts it in qTest as one test suite with a run per linked test case
    /// against its latest approved version (cases without one are skipped); once the execution is
    /// final, each run gets its log with the result, its screenshots and a comment with the
    /// assertions, and the sync records of the execution are removed.
    /// </summary>
    [Fact]
    public async Task Execution_sync_makes_a_suite_with_runs_logs_and_assertions_in_qtest()
    {
        await using var host = new QtestTestHost();
        var runs = 60;
        await host.ServeQtestAsync((method, path) => (method, path) switch
        {
            ("POST", "/api/v3/projects/7/test-suites?parentId=0") => (200, "{\"id\":50}"),
            ("GET", "/api/v3/projects/7/test-cases/40/versions") => (200, Versions((401, "1.0"), (403, "2.0"), (404, "2.1"))),
            ("GET", "/api/v3/projects/7/test-cases/41/versions") => (200, Versions((411, "0.1"))),
            ("POST", "/api/v3/projects/7/test-runs?parentType=test-suite&parentId=50") => (200, $"{{\"id\":{runs++}}}"),
            ("POST", "/api/v3/projects/7/test-runs/60/test-logs") => (200, "{\"id\":70}"),
            _ => (200, "{}"),
        });
        var connection = await AddConnectionAsync(host, manageTestCases: true);
        host.CapableConnections.Add(connection.Id);
        var (checkout, draft) = (Guid.NewGuid(), Guid.NewGuid());
        await AddAsync(host, new QtestTestCaseEntity { ConnectionId = connection.Id, QtestId = 40, TmTestCaseId = checkout, TmProjectId = host.ProjectId, TenantId = host.TenantId });
        await AddAsync(host, new QtestTestCaseEntity { ConnectionId = connection.Id, QtestId = 41, TmTestCaseId = draft, TmProjectId = host.ProjectId, TenantId = host.TenantId });
        host.Execution = new TestExecutionDto { Id = Guid.NewGuid(), Name = "Nightly", Status = TestExecutionStatus.Running };
        var end = new DateTime(2026, 3, 1, 10, 5, 0, DateTimeKind.Utc);
        host.TestCaseLogs.Add(new TestCaseLogDto { TestCaseId = checkout, TestExecutionId = host.Execution.Id, VariationId = "row2", Result = Result.Passed, HasError = true, ExecutionStart = end.AddMinutes(-5), ExecutionEnd = end });
        host.TestCaseLogs.Add(new TestCaseLogDto { TestCaseId = draft, TestExecutionId = host.Execution.Id, Result = Result.Passed, ExecutionStart = end, ExecutionEnd = end });
        host.Assertions.Add(new TestCaseAssertionDto { Id = 1, Message = "Total shown", Payload = "42", Succeeded = true, HasScreenshot = true });
        host.Assertions.Add(new TestCaseAssertionDto { Id = 2, Message = "Paid", Payload = "no", Succeeded = false });
        host.Screenshots.Add(new AttachmentContentDto { ContentType = "image/png", Base64 = Convert.ToBase64String(new byte[] { 1, 2 }) });

        async Task SyncAsync()
        {
            using var tenant = host.AsTenant();
            using var scope = host.Provider.CreateScope();
            var result = await host.Get<QtestOrchestratorBackgroundTaskHandler>(scope)
                .ExecuteAsync(new QtestOrchestratorBackgroundTaskArgs { TmProjectId = host.ProjectId, TmTestExecutionId = host.Execution.Id }, new QtestBackgroundTask { CorrelationId = Guid.NewGuid() });
            Assert.True(result.IsCompletedSuccessfully);
        }

        await SyncAsync();
        Assert.Equal((50, 1), Read(host, db => (db.TestExecutions.IgnoreQueryFilters().Single().QtestTestSuiteId, db.TestCaseLogs.IgnoreQueryFilters().Count())));
        host.Execution.Status = TestExecutionStatus.Finished;
        await SyncAsync();

        Assert.Equal("Nightly", (string)JObject.Parse(Assert.Single(host.Requests("POST", "/api/v3/projects/7/test-suites")).Body)["name"]);
        var run = JObject.Parse(Assert.Single(host.Requests("POST", "/api/v3/projects/7/test-runs?")).Body);
        Assert.Equal(("Checkout(row2)", 403), ((string)run["name"], (int)run["test_case"]["test_case_version_id"]));
        var log = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(Assert.Single(host.Requests("POST", "/api/v3/projects/7/test-runs/60/test-logs")).Body,
            new Newtonsoft.Json.JsonSerializerSettings { DateParseHandling = Newtonsoft.Json.DateParseHandling.None });
        Assert.Equal((602, 403, "2026-03-01T10:05:00.000Z"), ((int)log["status"]["id"], (int)log["test_case_version_id"], (string)log["exe_end_date"]));
        Assert.Single(host.Requests("POST", "/api/v3/projects/7/test-logs/70/blob-handles"));
        var comment = ((string)JObject.Parse(Assert.Single(host.Requests("POST", "/api/v3/projects/7/test-runs/60/comments")).Body)["content"]).Replace("\r", "");
        Assert.Equal("Data Variation ID: row2 - Passed\n|Date|Message|Result|\n|03/01/2026 10:05:00|Total shown - 42 [Screenshot ID: screenshot_1.png]|Success|\n|03/01/2026 10:05:00|Paid - no|Failed|\n\n", comment);
        Assert.Equal((0, 0), Read(host, db => (db.TestExecutions.IgnoreQueryFilters().Count(), db.TestCaseLogs.IgnoreQueryFilters().Count())));
    }

    [Fact]
    public async Task Defect_figures_of_a_qtest_connection_report_success_without_figures()
    {
        var figures = await new UiPath.TestManagementHub.Qtest.Connector.Services.Impl.QtestDefectKPIService().GetDefectKPIsAsync(Guid.NewGuid());

        Assert.Equal(ConnectorKPIStatus.Success, figures.Status);
    }

    /// <summary>
    /// The migrations, by version, make the connector's schema with its tables and its task table,
    /// and give the task table its steps in the order that the scheduler checks.
    /// </summary>
    [Fact]
    public void Migrations_make_the_connector_schema_and_its_task_table_in_order()
    {
        var migrations = typeof(QtestConnector).Assembly.GetTypes()
            .Where(t => typeof(IMigration).IsAssignableFrom(t) && !t.IsAbstract)
            .OrderBy(t => t.GetCustomAttributes(typeof(MigrationAttribute), false).Cast<MigrationAttribute>().Single().Version);
        var expressions = new List<IMigrationExpression>();
        foreach (var type in migrations)
        {
            var context = new MigrationContext(null, null, null);
            ((IMigration)Activator.CreateInstance(type)).GetUpExpressions(context);
            expressions.AddRange(context.Expressions);
        }

        Assert.Equal("tmqtest", expressions.OfType<CreateSchemaExpression>().Single().SchemaName);
        Assert.Equal(new[] { "Connections", "Requirements", "TestCases", "TestExecutions", "TestCaseLogs" }, expressions.OfType<CreateTableExpression>().Select(t => t.TableName));
        Assert.Contains(expressions.OfType<ExecuteSqlStatementExpression>(), e => e.SqlStatement.Contains("CREATE TABLE tmqtest.BackgroundTasks("));
        Assert.Equal(2, expressions.OfType<CreateColumnExpression>().Count(c => c.Column.Name == "RunId"));
        BackgroundTaskMigrationValidator.Validate<QtestBackgroundTask>(typeof(QtestConnector).Assembly);
    }
}
