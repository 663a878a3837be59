using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P046;
using Enterprise.Tests.P079;
using Enterprise.Tests.P091;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.Infrastructure;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.SimpleServiceBus.Messages;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.XRay.Connector;
using UiPath.TestManagementHub.XRay.Connector.BackgroundTasks;
using UiPath.TestManagementHub.XRay.Connector.Domain;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.Persistence;
using UiPath.TestManagementHub.XRay.Connector.Services;
using UiPath.TestManagementHub.XRay.Connector.Services.Impl;
using UiPath.TestManagementHub.XrayServer.Connector.Controllers;
using UiPath.TestManagementHub.XrayServer.Connector.Handler;
using Xunit;

namespace Enterprise.Tests.P189;

public class XRayConnectorTests : IDisposable
{
    private const string FastGuid = "(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))";
    private const string SqliteGuid = "(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))";

    private readonly SqliteConnection _connection = new("DataSource=:memory:");
    private readonly IServiceProvider _provider;
    private readonly Guid _tenantId = Guid.NewGuid();

    /// <summary>
    /// The connector's services on its own DbContext, given SQLite in memory.
    /// </summary>
    public XRayConnectorTests()
    {
        _connection.Open();
        var services = TmhTestServices.Create(mc => mc.AddMaps(typeof(XRayConnectorBase).Assembly));
        services.AddScoped(s => new XRayConnectorDbContext(s.GetRequiredService<IContextPropertiesProvider>(), new DbContextOptionsBuilder().UseSqlite(_connection).Options));
        services.AddScoped<IUnitOfWorkProvider, ContextUnitsOfWork>();
        services.AddScoped<IXRayTestExecutionService, XRayTestExecutionService>();
        _provider = services.BuildServiceProvider();
        using var scope = _provider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<XRayConnectorDbContext>();
        db.Database.ExecuteSqlRaw(db.Database.GenerateCreateScript().Replace(FastGuid, SqliteGuid));
    }

    public void Dispose()
    {
        ((ServiceProvider)_provider).Dispose();
        _connection.Dispose();
    }

    private IDisposable AsTenant() => _provider.GetRequiredService<IOperationContextAccessor>().SetScoped(c => c.WithTenant(_tenantId, "acme"));

    private async Task<Guid> AddConnectionAsync()
    {
        using var scope = _provider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<XRayConnectorDbContext>();
        var entity = new XRayConnectionEntity { Id = Guid.NewGuid(), ServerUrl = "http://127.0.0.1:1", Token = Guid.NewGuid().ToString(), TenantId = _tenantId, TmProjectId = Guid.NewGuid() };
        db.Connections.Add(entity);
        await db.SaveChangesAsync();
        return entity.Id;
    }

    [Fact]
    public async Task Test_execution_is_stored_updated_per_connection_and_marked_synced_by_its_jira_link()
    {
        var first = await AddConnectionAsync();
        var second = await AddConnectionAsync();
        var tmExecution = Guid.NewGuid();
        using var tenant = AsTenant();
        using var scope = _provider.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IXRayTestExecutionService>();

        var created = await service.CreateXRayTestExecutionAsync(new CreateXRayTestExecution { ConnectionId = first, TmTestExecutionId = tmExecution, Name = "run" });
        await service.CreateXRayTestExecutionAsync(new CreateXRayTestExecution { ConnectionId = second, TmTestExecutionId = tmExecution, Name = "run" });
        var updated = await service.UpdateXRayTestExecutionsForConnectionAsync(new UpdateXRayTestExecution { TmTestExecutionId = tmExecution, Name = "renamed", RunId = 2 }, second);
        var linked = await service.UpdateXRayTestExecutionJiraLinkAsnyc(created.Id, 42, "XR-42");

        Assert.Equal(new[] { second }, updated.Select(e => e.ConnectionId));
        Assert.Equal(new[] { first, second }.OrderBy(g => g), (await service.GetXRayConnectionIdsByTmTestExecutionIdAsync(tmExecution)).OrderBy(g => g));
        Assert.Equal(("XR-42", SyncStatus.Success), (linked.JiraKey, linked.SyncStatus));
        Assert.Null(await service.UpdateXRayTestExecutionJiraLinkAsnyc(Guid.NewGuid(), 1, "XR-1"));
        var names = (await service.GetXRayTestExecutionsByTmTestExecutionIdAsync(tmExecution)).ToDictionary(e => e.ConnectionId, e => e.Name);
        Assert.Equal(("run", "renamed"), (names[first], names[second]));
    }

    /// <summary>
    /// A derived connector gives only its form; the base lists the fields by display order and
    /// turns on the test case and execution syncs.
    /// </summary>
    [Fact]
    public void Connector_lists_its_form_in_display_order_and_syncs_test_cases_and_executions()
    {
        var connector = new FormConnector();

        Assert.Equal(new[] { "serverUrl", "username" }, connector.GetDefaultConfiguration().Select(f => f.Key));
        var capabilities = connector.GetDefaultCapabilities();
        Assert.Equal((true, true, false, false), (capabilities.SyncTestCases, capabilities.SyncExecutions, capabilities.SyncRequirements, capabilities.SyncDefects));
    }

    [Fact]
    public void Migrations_move_ids_to_fast_guid_defaults_and_make_the_task_table()
    {
        var migrations = typeof(XRayConnectorBase).Assembly.GetTypes()
            .Where(t => typeof(IMigration).IsAssignableFrom(t) && !t.IsAbstract)
            .OrderBy(t => t.GetCustomAttributes(typeof(MigrationAttribute), false).Cast<MigrationAttribute>().Single().Version);
        var expressions = new List<IMigrationExpression>();
        foreach (var type in migrations)
        {
            var context = new MigrationContext(null, null, null);
            ((IMigration)Activator.CreateInstance(type)).GetUpExpressions(context);
            expressions.AddRange(context.Expressions);
        }

        Assert.Contains(expressions.OfType<ExecuteSqlStatementExpression>(), e => e.SqlStatement.Contains("ALTER TABLE [tmxray].[TestCases] ADD CONSTRAINT DF_TestCases_Id DEFAULT (dbo.FastGuid(NEWID())) FOR Id"));
        Assert.DoesNotContain(expressions.OfType<ExecuteSqlStatementExpression>(), e => e.SqlStatement.Contains("[tmxray].[Connections] ADD CONSTRAINT DF_Connections_id"));
        BackgroundTaskMigrationValidator.Validate<XRayBackgroundTask>(typeof(XRayConnectorBase).Assembly);
    }

    [Fact]
    public void Rolling_back_the_first_migration_drops_the_token_constraint_by_its_name()
    {
        var context = new MigrationContext(null, null, null);
        new UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations.Migration_202005191040_Xray_Initial().GetDownExpressions(context);

        Assert.Equal("UC_Token", context.Expressions.OfType<DeleteConstraintExpression>().Single().Constraint.ConstraintName);
    }

    /// <summary>
    /// Settings that Xray refuses are not kept, and the app is not told to turn the connector's
    /// capabilities on for them.
    /// </summary>
    [Fact]
    public async Task Settings_that_xray_refuses_send_no_capabilities_to_the_app()
    {
        await using var host = XrayServerConnectorTests.ServerHost();
        await host.ServeAsync((_, path) => path.Contains("/raven/") ? (401, "no") : (200, "{\"id\":\"1\",\"key\":\"XR\"}"));
        var sent = new List<RawMessage>();
        host.Provider.GetRequiredService<ISimpleServiceBus>().SubscribeToRawMessages(new JiraTestHost.Monitor(sent));
        var id = Guid.NewGuid();
        await host.InScopeAsync(s => s.GetRequiredService<XrayServerConnectionHandler>().Handle(new ConnectorCreated { Id = id, Type = "XrayServer", ProjectId = host.ProjectId }));

        await Assert.ThrowsAsync<ConnectorConfigurationException>(() => host.InScopeAsync(s => ActivatorUtilities.CreateInstance<XrayServerConnectorController>(s)
            .CreateConfiguration(id, JObject.FromObject(new { serverUrl = host.Url, username = "ann", password = "bad", projectKey = "XR" }))));

        Assert.DoesNotContain(sent, m => m.MessageType == typeof(UpdateConnectorCapabilities).ToString());
    }

    private sealed class FormConnector : XRayConnectorBase
    {
        public override ConnectorType ConnectorType => ConnectorType.XrayServer;

        public override string Description => "form";

        public override IReadOnlyDictionary<string, FormFieldDto> GetFormFields() => new Dictionary<string, FormFieldDto>
        {
            { "username", new FormFieldDto("username", "User", false, true, true, true, string.Empty, FormFieldValueType.String, null, true).SetDisplayOrder(1) },
            { "serverUrl", new FormFieldDto("serverUrl", "Url", true, true, true, true, string.Empty, FormFieldValueType.String, null, true).SetDisplayOrder(0) },
        };
    }

    /// <summary>
    /// The program's units of work run on SQL Server; here each one saves the scope's SQLite context.
    /// </summary>
    private sealed class ContextUnitsOfWork(XRayConnectorDbContext context) : IUnitOfWorkProvider
    {
        public IUnitOfWork Current => null;
        public IUnitOfWork Create(IUnitOfWorkOptions options = null) => new NoOpUnitOfWork(context);
        public IUnitOfWork Create(TransactionOption transactionOption) => Create();
    }
}
