using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Enterprise.Tests.P112;
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.Infrastructure;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Heatmap.Abstractions.Commands;
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;
using UiPath.TestManagementHub.Heatmap.Abstractions.RequestModels;
using UiPath.TestManagementHub.Sap.Connector;
using UiPath.TestManagementHub.Sap.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Sap.Connector.Controllers;
using UiPath.TestManagementHub.Sap.Connector.Handler;
using UiPath.TestManagementHub.Sap.Connector.Helper;
using UiPath.TestManagementHub.Sap.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Sap.Connector.Services;
using UiPath.TestManagementHub.Sap.Connector.Services.Impl;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;
using Xunit;

namespace Enterprise.Tests.P426;

public class SapConnectorTests
{
    private static SapConnectorController Controller(IServiceScope scope) => ActivatorUtilities.CreateInstance<SapConnectorController>(scope.ServiceProvider);

    private static JObject LiveForm(string password, string ipAddress = "127.0.0.1", int pollingInterval = 2, string timeUnit = "Hours") => JObject.FromObject(new
    {
        dataSource = "connectSapInstance", ipAddress, systemName = "ERP", systemNumber = "00", client = "100", username = "ann", password, pollingInterval, timeUnit,
    });

    private static IEnumerable<FormFieldDto> Fields(ActionResult<IEnumerable<FormFieldDto>> result) => (IEnumerable<FormFieldDto>)((OkObjectResult)result.Result).Value;

    private static SapCsvUploadRequest Upload(SapTestHost host, string fileName, string content)
    {
        var bytes = Encoding.UTF8.GetBytes(content);
        return new SapCsvUploadRequest { ProjectId = host.ProjectId, File = new FormFile(new MemoryStream(bytes), 0, bytes.Length, "file", fileName) };
    }

    [Fact]
    public void Setup_form_offers_a_live_system_or_a_csv_upload_in_display_order_and_syncs_nothing()
    {
        var connector = new SapConnector();

        var fields = connector.GetDefaultConfiguration().ToList();

        Assert.Equal(new[] { "dataSource", "ipAddress", "systemName", "systemNumber", "client", "username", "password", "pollingInterval", "timeUnit", "csvFile" }, fields.Select(f => f.Key));
        Assert.Equal(("Data Source", "Radio", "connectSapInstance", true), (fields[0].DisplayName, fields[0].ValueType, fields[0].DefaultValue, fields[0].IsMandatory));
        Assert.Equal(new[] { "connectSapInstance", "uploadFromCSV" }, fields[0].PossibleKeyValues.Select(p => p[0]));
        Assert.Equal(("Password", "Number", (object)24, "File"), (fields[6].ValueType, fields[7].ValueType, fields[7].DefaultValue, fields[9].ValueType));
        Assert.Equal((true, false), (fields[1].TriggersLayoutRefresh, fields[2].TriggersLayoutRefresh));
        Assert.Equal("Hours", fields[8].DefaultValue);
        Assert.Equal(new[] { "Hours", "Minutes", "Seconds" }, fields[8].PossibleValues);
        var capabilities = connector.GetDefaultCapabilities();
        Assert.Equal((false, false), (capabilities.SyncRequirements, capabilities.SyncDefects));
        Assert.Same(new SapConnectorFactory().Get(), new SapConnectorFactory().Get());
    }

    /// <summary>
    /// A SAP connector made in the app gets a connection with the form's defaults; other types are
    /// left alone; deleting it removes the connection, its uploaded file and the heatmap data.
    /// </summary>
    [Fact]
    public async Task Connector_created_in_the_app_gets_a_connection_with_the_defaults_and_its_deletion_cleans_up()
    {
        await using var host = new SapTestHost();
        var id = Guid.NewGuid();
        using (host.AsTenant())
        using (var scope = host.Provider.CreateScope())
        {
            var handler = ActivatorUtilities.CreateInstance<SapConnectionHandler>(scope.ServiceProvider);
            await handler.Handle(new ConnectorCreated { Id = Guid.NewGuid(), Type = "Jira", ProjectId = host.ProjectId });
            await handler.Handle(new ConnectorCreated { Id = id, Type = "Sap", ProjectId = host.ProjectId });
        }

        var connection = host.Read(db => db.Connections.IgnoreQueryFilters().Single());
        Assert.Equal((id, host.TenantId, host.ProjectId), (connection.Id, connection.TenantId, connection.TmProjectId));
        Assert.Equal(("connectSapInstance", 24, "Hours", ""), (connection.DataSource, connection.PollingInterval, connection.TimeUnit, connection.IPAddress));

        var csv = await host.AddConnectionAsync("uploadFromCSV", attachmentId: Guid.NewGuid());
        using (host.AsTenant())
        using (var scope = host.Provider.CreateScope())
        {
            var handler = ActivatorUtilities.CreateInstance<SapConnectionHandler>(scope.ServiceProvider);
            await handler.Handle(new ConnectorDeleted { Id = csv.Id, Type = "Sap" });
            await handler.Handle(new ConnectorDeleted { Id = id, Type = "Sap" });
        }

        Assert.Equal(0, host.Read(db => db.Connections.IgnoreQueryFilters().Count()));
        Assert.Equal(new[] { csv.AttachmentId }, host.Heatmap.Calls.Where(c => c.Method == "DeleteAttachmentAsync").Select(c => (Guid)c.Args[0]));
        Assert.Equal(2, host.Heatmap.Calls.Count(c => c.Method == "DeleteHeatmapDataOnConnectorDeleteAsync"));
    }

    /// <summary>
    /// Saving a live system stores the password protected, fetches the heatmap from the system
    /// with the plain password and the default weights, tells the app the connection's syncs and
    /// answers the form masked; saving again with the mask keeps the stored password.
    /// </summary>
    [Fact]
    public async Task Live_system_configuration_is_stored_protected_and_fetches_the_heatmap()
    {
        await using var host = new SapTestHost();
        var connection = await host.AddConnectionAsync();
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();

        var saved = Fields(await Controller(scope).UpdateConfiguration(connection.Id, LiveForm("secret")));
        await Controller(scope).CreateConfiguration(connection.Id, LiveForm("***"));

        Assert.Equal(("***", (object)2, "Hours"), (saved.Single(f => f.Key == "password").DefaultValue, saved.Single(f => f.Key == "pollingInterval").DefaultValue,
            saved.Single(f => f.Key == "timeUnit").DefaultValue));
        Assert.False(saved.Single(f => f.Key == "csvFile").ShowInOverview);
        var stored = host.Read(db => db.Connections.IgnoreQueryFilters().Single());
        Assert.Equal(("terces", 2), (stored.Password, stored.PollingInterval));
        Assert.NotNull(stored.LastRequirementsPolling);
        var fetches = host.Heatmap.Calls.Where(c => c.Method == "CreateOrUpdateAsync").Select(c => (CreateHeatmap)c.Args[0]).ToList();
        Assert.Equal(2, fetches.Count);
        Assert.All(fetches, f => Assert.Equal((DataSourceType.RFC, host.ProjectId, "secret", connection.Id, 40, 30),
            (f.DataSource, f.ProjectId, f.SapRfcRequest.Password, f.SapRfcRequest.ConnectorId, f.SapRfcRequest.User, f.SapRfcRequest.Intense)));
        var capabilities = host.Messages<UpdateConnectorCapabilities>();
        Assert.Equal((connection.Id, UpdateMode.CreateOrUpdate, false), (capabilities[0].Id, capabilities[0].UpdateMode, capabilities[0].SyncRequirements));

        var read = Fields(await Controller(scope).GetConfiguration(connection.Id));
        Assert.Equal(("127.0.0.1", "***"), (read.Single(f => f.Key == "ipAddress").DefaultValue, read.Single(f => f.Key == "password").DefaultValue));
        Assert.IsType<NoContentResult>(await Controller(scope).DeleteConfiguration(connection.Id));
        await Assert.ThrowsAsync<CustomNotFoundException>(() => Controller(scope).GetConfiguration(Guid.NewGuid()));
    }

    /// <summary>
    /// The interval is checked in seconds whatever its unit, so 30 minutes is refused like a host
    /// name in place of the system's address; nothing is stored or fetched.
    /// </summary>
    [Fact]
    public async Task Configuration_with_a_host_name_or_polling_more_than_hourly_is_refused()
    {
        await using var host = new SapTestHost();
        var connection = await host.AddConnectionAsync();
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();

        var refused = await Assert.ThrowsAsync<CustomValidationException>(() => Controller(scope).UpdateConfiguration(connection.Id, LiveForm("secret", "sap.example", 30, "Minutes")));
        var blank = await Assert.ThrowsAsync<CustomValidationException>(() => Controller(scope).UpdateConfiguration(connection.Id, LiveForm("", pollingInterval: 1)));

        Assert.Equal(2, refused.Data.Count);
        Assert.Equal(1, blank.Data.Count);
        Assert.Equal("terces", host.Read(db => db.Connections.IgnoreQueryFilters().Single().Password));
        Assert.Empty(host.Heatmap.Calls);
        Assert.Throws<ArgumentException>(() => TimePeriodHelper.GetIntervalInSeconds(1, "Weeks"));
        Assert.Equal(new double[] { 5, 300, 7200, 86400 }, new[] { ("Seconds", 5), ("Minutes", 5), ("Hours", 2), ("Days", 1) }.Select(u => TimePeriodHelper.GetIntervalInSeconds(u.Item2, u.Item1)));
    }

    /// <summary>
    /// A CSV upload is kept as a SAP attachment of the project, the connection switches to the
    /// file and the heatmap is built from it; a new file replaces the old attachment, and an update
    /// without a file changes nothing.
    /// </summary>
    [Fact]
    public async Task Csv_upload_is_kept_as_an_attachment_and_builds_the_heatmap_and_a_new_one_replaces_it()
    {
        await using var host = new SapTestHost();
        var connection = await host.AddConnectionAsync();
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();

        var fields = Fields(await Controller(scope).CreateConfigurationUploadCsv(connection.Id, host.ProjectId, Upload(host, "heat.csv", "a,b")));

        var upload = (CreateAttachment)host.Attachments.Calls.Single().Args[0];
        Assert.Equal((AttachmentSource.SAP, UiPath.TestManagementHub.Common.Enums.ObjectType.Project, host.ProjectId, "heat.csv", 3L), (upload.AttachmentSource, upload.ObjectType, upload.ObjectId, upload.FileName, upload.FileSize));
        var stored = host.Read(db => db.Connections.IgnoreQueryFilters().Single());
        Assert.Equal(("uploadFromCSV", "heat.csv"), (stored.DataSource, stored.FileName));
        var csvFile = fields.Single(f => f.Key == "csvFile");
        Assert.Equal("heat.csv", csvFile.DefaultValue);
        Assert.Equal(new[] { stored.AttachmentId.ToString() }, csvFile.PossibleValues);
        Assert.False(fields.Single(f => f.Key == "ipAddress").ShowInOverview);
        var built = (CreateHeatmap)host.Heatmap.Calls.Single(c => c.Method == "CreateOrUpdateAsync").Args[0];
        Assert.Equal((DataSourceType.CSV, connection.Id, host.ProjectId), (built.DataSource, built.ConnectionId, built.ProjectId));

        await Controller(scope).UpdateConfigurationUploadCsv(connection.Id, host.ProjectId, new SapCsvUploadRequest { ProjectId = host.ProjectId });
        Assert.Single(host.Attachments.Calls);
        await Controller(scope).UpdateConfigurationUploadCsv(connection.Id, host.ProjectId, Upload(host, "heat2.csv", "c"));

        Assert.Equal(new[] { stored.AttachmentId }, host.Heatmap.Calls.Where(c => c.Method == "DeleteAttachmentAsync").Select(c => (Guid)c.Args[0]));
        var replaced = host.Read(db => db.Connections.IgnoreQueryFilters().Single());
        Assert.Equal("heat2.csv", replaced.FileName);
        Assert.NotEqual(stored.AttachmentId, replaced.AttachmentId);
        Assert.Equal(2, host.Heatmap.Calls.Count(c => c.Method == "CreateOrUpdateAsync"));
    }

    /// <summary>
    /// Weights not yet set read as the defaults; saved weights are stored and the heatmap is
    /// fetched again with them, keeping the stored password; a project without a connection is not
    /// found.
    /// </summary>
    [Fact]
    public async Task Heatmap_weights_read_as_defaults_until_saved_and_saving_fetches_the_heatmap_again()
    {
        await using var host = new SapTestHost();
        var connection = await host.AddConnectionAsync();
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();

        var defaults = (SapHeatmapSettingsResponse)((OkObjectResult)(await Controller(scope).GetSapHeatmapSettings(host.ProjectId)).Result).Value;
        await Controller(scope).UpdateSapHeatmapSettings(host.ProjectId, new SapHeatmapSettingsRequest { User = 20, Execution = 20, Time = 20, Object = 20, Intensity = 20 });
        var saved = (SapHeatmapSettingsResponse)((OkObjectResult)(await Controller(scope).GetSapHeatmapSettings(host.ProjectId)).Result).Value;

        Assert.Equal((40, 10, 10, 10, 30), (defaults.User, defaults.Execution, defaults.Time, defaults.Object, defaults.Intensity));
        Assert.Equal((20, 20, 20), (saved.User, saved.Object, saved.Intensity));
        var stored = host.Read(db => db.Connections.IgnoreQueryFilters().Single());
        Assert.Equal(("terces", 20), (stored.Password, stored.TimeRatio));
        var fetch = (CreateHeatmap)host.Heatmap.Calls.Single(c => c.Method == "CreateOrUpdateAsync").Args[0];
        Assert.Equal(("secret", 20, 20, connection.Id), (fetch.SapRfcRequest.Password, fetch.SapRfcRequest.Comp, fetch.SapRfcRequest.Exes, fetch.SapRfcRequest.ConnectorId));
        await Assert.ThrowsAsync<CustomNotFoundException>(() => Controller(scope).GetSapHeatmapSettings(Guid.NewGuid()));
    }

    /// <summary>
    /// Both transport reports need the change impact feature; the details need a range that is
    /// not reversed or in the future, the analysis at least one transport; both ask the heatmap
    /// service with the system's plain password.
    /// </summary>
    [Fact]
    public async Task Transport_reports_need_the_feature_and_valid_input_and_ask_with_the_plain_password()
    {
        await using var host = new SapTestHost();
        await host.AddConnectionAsync();
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();
        var from = DateTime.UtcNow.AddDays(-7);
        var to = DateTime.UtcNow.AddDays(-1);

        host.FeatureEnabled = false;
        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => Controller(scope).GetTransportAnalysis(host.ProjectId, from, to));
        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => Controller(scope).AnalyseTransports(host.ProjectId, new SapAnalyseTransportRequestDto { Transports = { "K900001" } }));
        host.FeatureEnabled = true;
        await Assert.ThrowsAsync<CustomValidationException>(() => Controller(scope).GetTransportAnalysis(host.ProjectId, to, from));
        await Assert.ThrowsAsync<CustomValidationException>(() => Controller(scope).GetTransportAnalysis(host.ProjectId, from, DateTime.UtcNow.AddDays(1)));
        await Assert.ThrowsAsync<CustomValidationException>(() => Controller(scope).AnalyseTransports(host.ProjectId, new SapAnalyseTransportRequestDto()));
        Assert.Empty(host.Heatmap.Calls);

        var details = await Controller(scope).GetTransportAnalysis(host.ProjectId, from, to);
        var analysis = await Controller(scope).AnalyseTransports(host.ProjectId, new SapAnalyseTransportRequestDto { Transports = { "K900001" } });

        Assert.IsType<OkObjectResult>(details.Result);
        Assert.IsType<OkObjectResult>(analysis.Result);
        var query = host.Heatmap.Calls.Single(c => c.Method == "GetTransportDetailsAsync");
        Assert.Equal((host.ProjectId, from, "secret"), (((SapTransportDetailsQueryRequestDto)query.Args[0]).ProjectId, ((SapTransportDetailsQueryRequestDto)query.Args[0]).FromDate, ((HeatmapSapRfcRequestDto)query.Args[1]).Password));
        var analyse = host.Heatmap.Calls.Single(c => c.Method == "AnalyseTransportsAsync");
        Assert.Equal(new[] { "K900001" }, (IEnumerable<string>)analyse.Args[1]);
        Assert.Equal("secret", ((HeatmapSapRfcRequestDto)analyse.Args[2]).Password);
    }

    private static SapHeatmapDataSyncBackgroundTaskHandler PollHandler(SapTestHost host) => ActivatorUtilities.CreateInstance<SapHeatmapDataSyncBackgroundTaskHandler>(host.Provider);

    /// <summary>
    /// A poll of a live system refreshes its heatmap under the connection's tenant and project and
    /// stamps the time of the sync.
    /// </summary>
    [Fact]
    public async Task Poll_refreshes_the_heatmap_of_the_system_and_stamps_the_sync_time()
    {
        await using var host = new SapTestHost();
        var connection = await host.AddConnectionAsync();
        host.Tenants.Tenants[host.TenantId] = new TenantDto(host.TenantId, "acme", Guid.NewGuid(), "acme-account");
        var started = DateTime.UtcNow;

        var result = await PollHandler(host).ExecuteAsync(new SapPollingSyncArgs { ConnectionId = connection.Id }, new SapBackgroundTask());

        Assert.Same(BackgroundTaskResult.Ok, result);
        var fetch = (CreateHeatmap)host.Heatmap.Calls.Single(c => c.Method == "CreateOrUpdateAsync").Args[0];
        Assert.Equal((host.ProjectId, "secret", connection.Id), (fetch.ProjectId, fetch.SapRfcRequest.Password, fetch.SapRfcRequest.ConnectorId));
        Assert.True(host.Read(db => db.Connections.IgnoreQueryFilters().Single().LastRequirementsPolling) >= started.AddSeconds(-1));
    }

    /// <summary>
    /// A poll that synced completes the unit of work it began, so the refreshed data and the sync
    /// time are kept and not rolled back when the unit is disposed.
    /// </summary>
    [Fact]
    public async Task Poll_completes_its_unit_of_work_after_the_sync()
    {
        await using var host = new SapTestHost();
        var connection = await host.AddConnectionAsync();
        host.Tenants.Tenants[host.TenantId] = new TenantDto(host.TenantId, "acme", Guid.NewGuid(), "acme-account");
        var (unitOfWork, recorded) = Fake<IUnitOfWork>.Create((method, _) => method.EndsWith("Async") ? Task.CompletedTask : null);
        var units = Fake<IUnitOfWorkProvider>.Create((method, _) => method == "BeginUnitOfWorkAsync" ? Task.FromResult(unitOfWork) : (object)unitOfWork).Service;
        var handler = ActivatorUtilities.CreateInstance<SapHeatmapDataSyncBackgroundTaskHandler>(host.Provider, (IServiceScopeFactory)new ScopesWith<IUnitOfWorkProvider>(host.Provider, units));

        var result = await handler.ExecuteAsync(new SapPollingSyncArgs { ConnectionId = connection.Id }, new SapBackgroundTask());

        Assert.Same(BackgroundTaskResult.Ok, result);
        Assert.Contains(recorded.Calls, c => c.Method is "CompleteAsync" or "CommitAsync");
    }

    /// <summary>
    /// Scopes of the host in which one service is the test's.
    /// </summary>
    private sealed class ScopesWith<T>(IServiceProvider services, T service) : IServiceScopeFactory, IServiceScope, IServiceProvider
    {
        private IServiceScope _inner;

        public IServiceProvider ServiceProvider => this;

        public IServiceScope CreateScope()
        {
            _inner = services.CreateScope();
            return this;
        }

        public object GetService(Type serviceType) => serviceType == typeof(T) ? service : _inner.ServiceProvider.GetService(serviceType);

        public void Dispose() => _inner.Dispose();
    }

    /// <summary>
    /// A poll of a connection that is gone or of an unknown tenant fails to be retried; during the
    /// tenant's maintenance it is put off by two minutes; while another poll holds the lock it is
    /// skipped.
    /// </summary>
    [Fact]
    public async Task Poll_fails_for_a_missing_connection_or_tenant_waits_in_maintenance_and_is_skipped_while_locked()
    {
        await using var host = new SapTestHost();
        var connection = await host.AddConnectionAsync();
        Task<BackgroundTaskResult> Poll(Guid id) => PollHandler(host).ExecuteAsync(new SapPollingSyncArgs { ConnectionId = id }, new SapBackgroundTask());

        var missing = await Poll(Guid.NewGuid());
        var unknownTenant = await Poll(connection.Id);
        host.Tenants.Tenants[host.TenantId] = new TenantDto(host.TenantId, "acme", Guid.NewGuid(), "acme-account");
        host.Maintenance = new MaintenanceModeState(maintenanceActiveTenantKeys: new[] { host.TenantId });
        var inMaintenance = await Poll(connection.Id);
        host.Maintenance = new MaintenanceModeState();
        BackgroundTaskResult locked;
        await using (await new SemaphoreSlimSynchronizerFactory().GetSynchronizer(SynchronizerNames.SapInitTables).TryGetLock())
        {
            locked = await Poll(connection.Id);
        }
        var afterRelease = await Poll(connection.Id);

        Assert.Equal((TaskResultStatus.Faulted, true), (missing.Status, missing.ShouldRetry));
        Assert.Equal((TaskResultStatus.Faulted, true), (unknownTenant.Status, unknownTenant.ShouldRetry));
        Assert.IsType<CustomNotFoundException>(unknownTenant.Exception);
        Assert.Equal(TaskResultStatus.Continue, inMaintenance.Status);
        Assert.InRange(inMaintenance.ContinuationScheduledTime.Value, DateTime.UtcNow.AddSeconds(100), DateTime.UtcNow.AddSeconds(121));
        Assert.Equal((TaskResultStatus.Skipped, false), (locked.Status, locked.ShouldRetry));
        Assert.Same(BackgroundTaskResult.Ok, afterRelease);
        Assert.Single(host.Heatmap.Calls, c => c.Method == "CreateOrUpdateAsync");
    }

    /// <summary>
    /// The scheduler queues one poll per live system that the app still knows, a polling interval
    /// from now under the connection's tenant; CSV connections are not polled and a second run
    /// adds none.
    /// </summary>
    [Fact]
    public async Task Scheduler_queues_one_poll_per_live_system_known_to_the_app()
    {
        await using var host = new SapTestHost();
        var polled = await host.AddConnectionAsync();
        var removedInApp = await host.AddConnectionAsync();
        var csv = await host.AddConnectionAsync("uploadFromCSV");
        host.CoreConnectors.AddRange(new[] { polled, csv }.Select(c => new ConnectorDto { Id = c.Id, TypeAsString = "Sap" }));
        var scheduler = ActivatorUtilities.CreateInstance<SapBackgroundTaskSchedulerService>(host.Provider, host.TaskService);

        var first = await scheduler.ExecuteAsync(new SapTaskSchedulerArgs(), new SapBackgroundTask());
        await scheduler.ExecuteAsync(new SapTaskSchedulerArgs(), new SapBackgroundTask());

        Assert.Same(BackgroundTaskResult.Ok, first);
        var task = Assert.Single(host.Tasks.Tasks);
        Assert.Equal((SapHeatmapDataSyncBackgroundTaskHandler.HandlerName, polled.Id, host.TenantId), (task.HandlerType, task.CorrelationId, task.TenantId));
        Assert.Equal(polled.Id, JObject.Parse(task.Arguments)["ConnectionId"].ToObject<Guid>());
        Assert.InRange(task.ScheduledTime, DateTime.UtcNow.AddSeconds(3590), DateTime.UtcNow.AddSeconds(3601));
        Assert.Null(host.Accessor.OperationContext.TenantKey);
        Assert.DoesNotContain(host.Tasks.Tasks, t => t.CorrelationId == removedInApp.Id);
    }

    private static BackgroundTaskExecutionContext Completed(SapTestHost host, SapBackgroundTask task, BackgroundTaskResult result) =>
        new BackgroundTaskExecutionContext(task, host.Tasks).SetResult(result);

    /// <summary>
    /// At start the scheduler task is queued once, an hour ahead; when a run of it ends for good,
    /// the next is queued an hour later unless one is waiting.
    /// </summary>
    [Fact]
    public async Task Scheduler_is_queued_once_at_start_and_again_an_hour_after_a_run_that_ended()
    {
        await using var host = new SapTestHost();
        using var scope = host.Provider.CreateScope();
        var initializer = ActivatorUtilities.CreateInstance<SapTasksInitializer>(scope.ServiceProvider, host.TaskService);

        await initializer.InitializeAsync(default);
        await initializer.InitializeAsync(default);

        var first = Assert.Single(host.Tasks.Tasks);
        Assert.Equal((SapBackgroundTaskSchedulerService.HandlerName, 0), (first.HandlerType, first.MaxRetries));
        Assert.InRange(first.ScheduledTime, DateTime.UtcNow.AddSeconds(3590), DateTime.UtcNow.AddSeconds(3601));

        var interceptor = ActivatorUtilities.CreateInstance<SapBackgroundTaskSchedulerServiceInterceptor>(scope.ServiceProvider, host.TaskService);
        var context = Completed(host, first, BackgroundTaskResult.Failed(new InvalidOperationException("broken")));
        context.Arguments = new SapTaskSchedulerArgs();
        await interceptor.HandleTaskCompletedAsync(context);
        Assert.Single(host.Tasks.Tasks);

        first.Status = BackgroundTaskStatus.Faulted;
        await interceptor.HandleTaskCompletedAsync(context);
        await interceptor.HandleTaskCompletedAsync(Completed(host, new SapBackgroundTask { HandlerType = SapHeatmapDataSyncBackgroundTaskHandler.HandlerName }, BackgroundTaskResult.Failed(new InvalidOperationException())));

        var next = host.Tasks.Tasks.Last();
        Assert.Equal((2, first.CorrelationId, SapBackgroundTaskSchedulerService.HandlerName), (host.Tasks.Tasks.Count, next.CorrelationId, next.HandlerType));
        Assert.InRange(next.ScheduledTime, DateTime.UtcNow.AddSeconds(3590), DateTime.UtcNow.AddSeconds(3601));
    }

    /// <summary>
    /// A finished task whose result names a polled connection queues a heatmap sync of the
    /// connection's project for the next minute, once; that sync fetches the heatmap again with the
    /// stored weights. A result without a connection queues nothing.
    /// </summary>
    [Fact]
    public async Task Finished_poll_naming_its_connection_queues_one_heatmap_sync_of_the_project()
    {
        await using var host = new SapTestHost();
        var connection = await host.AddConnectionAsync();
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();
        var interceptor = ActivatorUtilities.CreateInstance<SapHeatmapDataSyncServiceInterceptor>(scope.ServiceProvider, host.TaskService);
        var done = new SapBackgroundTask { Id = 1, CorrelationId = connection.Id, HandlerType = SapHeatmapDataSyncBackgroundTaskHandler.HandlerName, Arguments = "{}" };

        await interceptor.HandleTaskCompletedAsync(Completed(host, done, BackgroundTaskResult.Ok));
        Assert.Empty(host.Tasks.Tasks);
        await interceptor.HandleTaskCompletedAsync(Completed(host, done, BackgroundTaskResult.Success(new SapPollingSyncArgs { ConnectionId = connection.Id })));
        await interceptor.HandleTaskCompletedAsync(Completed(host, done, BackgroundTaskResult.Success("{\"ConnectionId\":\"" + connection.Id + "\"}")));

        var sync = Assert.Single(host.Tasks.Tasks);
        Assert.Equal((SapBackgroundTaskHeatmapSyncService.HandlerName, connection.Id), (sync.HandlerType, sync.CorrelationId));
        Assert.InRange(sync.ScheduledTime, DateTime.UtcNow, DateTime.UtcNow.AddSeconds(61));
        var args = JObject.Parse(sync.Arguments).ToObject<SapBackgroundTaskHeatmapSyncService.SapHeatmapSyncArgsBag>();
        Assert.Equal(host.ProjectId, args.ProjectId);

        var result = await ActivatorUtilities.CreateInstance<SapBackgroundTaskHeatmapSyncService>(scope.ServiceProvider).ExecuteAsync(args, sync);
        var missing = await ActivatorUtilities.CreateInstance<SapBackgroundTaskHeatmapSyncService>(scope.ServiceProvider).ExecuteAsync(new() { ProjectId = Guid.NewGuid() }, sync);

        Assert.Same(BackgroundTaskResult.Ok, result);
        var fetch = (CreateHeatmap)host.Heatmap.Calls.Single(c => c.Method == "CreateOrUpdateAsync").Args[0];
        Assert.Equal((40, 30, "secret"), (fetch.SapRfcRequest.User, fetch.SapRfcRequest.Intense, fetch.SapRfcRequest.Password));
        Assert.Equal(TaskResultStatus.Faulted, missing.Status);
    }

    [Fact]
    public async Task Live_systems_of_every_tenant_are_listed_for_polling_and_an_unknown_connection_reads_as_none()
    {
        await using var host = new SapTestHost();
        var live = await host.AddConnectionAsync();
        await host.AddConnectionAsync("uploadFromCSV");
        using var scope = host.Provider.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<ISapConnectionService>();

        var listed = await service.GetAllForHeatmapDataPullingAsync();

        Assert.Equal(new[] { live.Id }, listed.Select(c => c.Id));
        Assert.Null(await service.GetSapConnectionAsync(Guid.NewGuid()));
        Assert.Equal(("127.0.0.1", host.TenantId), ((await service.GetSapConnectionAsync(live.Id)).IPAddress, (await service.GetSapConnectionAsync(live.Id)).TenantId));
        Assert.Null(host.Accessor.OperationContext.TenantKey);
    }

    /// <summary>
    /// The migrations, by version, make the connector's schema with its connections table, add the
    /// weight columns and give the task table its steps in the order that the scheduler checks.
    /// </summary>
    [Fact]
    public void Migrations_make_the_connector_schema_its_weight_columns_and_its_task_table()
    {
        var migrations = typeof(SapConnector).Assembly.GetTypes()
            .Where(t => typeof(IMigration).IsAssignableFrom(t) && !t.IsAbstract)
            .OrderBy(t => t.GetCustomAttributes(typeof(MigrationAttribute), false).Cast<MigrationAttribute>().Single().Version);
        var expressions = new List<IMigrationExpression>();
        foreach (var type in migrations)
        {
            var context = new MigrationContext(null, null, null);
            ((IMigration)Activator.CreateInstance(type)).GetUpExpressions(context);
            expressions.AddRange(context.Expressions);
        }

        Assert.Equal("tmsap", expressions.OfType<CreateSchemaExpression>().Single().SchemaName);
        Assert.Equal(new[] { "Connections" }, expressions.OfType<CreateTableExpression>().Select(t => t.TableName));
        Assert.Equal(new[] { "UserRatio", "ExecutionRatio", "TimeRatio", "ObjectRatio", "IntensityRatio" },
            expressions.OfType<CreateColumnExpression>().Where(c => c.TableName == "Connections").Select(c => c.Column.Name));
        Assert.Contains(expressions.OfType<ExecuteSqlStatementExpression>(), e => e.SqlStatement.Contains("CREATE TABLE tmsap.BackgroundTasks("));
        BackgroundTaskMigrationValidator.Validate<SapBackgroundTask>(typeof(SapConnector).Assembly);
    }

    /// <summary>
    /// The plug-in registers the connector's services, its database, its handlers of connector
    /// events, its controllers and mapping, the polling chain's handlers and interceptors and its
    /// task table.
    /// </summary>
    [Fact]
    public void Plug_in_registers_the_services_handlers_and_polling_chain_of_the_connector()
    {
        var services = new ServiceCollection();
        UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin.IPluginBuilder builder = null;
        (builder, var calls) = Fake<UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin.IPluginBuilder>.Create((method, _) => method == "get_Services" ? services : builder);

        new SapPluginInitializer().Initialize(builder);

        Type Implementation<T>() => services.Last(d => d.ServiceType == typeof(T)).ImplementationType;
        Assert.Equal((typeof(SapConfigurationService), typeof(SapConnectionService), typeof(SapConnectorFactory), typeof(SapTasksInitializer)),
            (Implementation<ISapConfigurationService>(), Implementation<ISapConnectionService>(), Implementation<ISapConnectorFactory>(), Implementation<UiPath.TestManagementHub.Common.BackgroundTasks.IBackgroundTaskInitializer>()));
        Assert.Equal(new[] { typeof(SapHeatmapDataSyncServiceInterceptor), typeof(SapBackgroundTaskSchedulerServiceInterceptor) },
            services.Where(d => d.ServiceType == typeof(IBackgroundTaskInterceptor<SapBackgroundTask>)).Select(d => d.ImplementationType));
        Assert.All(new[] { typeof(SapBackgroundTaskSchedulerService), typeof(SapHeatmapDataSyncBackgroundTaskHandler), typeof(SapBackgroundTaskHeatmapSyncService) },
            handler => Assert.Contains(services, d => d.ServiceType == handler && d.Lifetime == ServiceLifetime.Scoped));
        Assert.Equal(new[] { "AddDbContext", "AddEventHandler", "AddEventHandler", "AddControllers", "AddMapperProfile", "AddBackgroundTasks" },
            calls.Calls.Where(c => c.Method != "get_Services").Select(c => c.Method));
        Assert.Equal(typeof(SapConnector).Assembly, calls.Calls.Single(c => c.Method == "AddControllers").Args[0]);
        Assert.Equal(new object[] { "BackgroundTasks", "tmsap" }, calls.Calls.Single(c => c.Method == "AddBackgroundTasks").Args);
        Assert.Equal(700, new SapPluginInitializer().Priority);
    }
}
