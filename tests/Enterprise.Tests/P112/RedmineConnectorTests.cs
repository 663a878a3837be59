using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Redmine.Connector;
using UiPath.TestManagementHub.Redmine.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Redmine.Connector.Controllers;
using UiPath.TestManagementHub.Redmine.Connector.Domain;
using UiPath.TestManagementHub.Redmine.Connector.Handler;
using UiPath.TestManagementHub.Redmine.Connector.Persistence;
using UiPath.TestManagementHub.Redmine.Connector.Services;
using UiPath.TestManagementHub.Redmine.Connector.Services.Impl;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;
using Xunit;
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.Infrastructure;
using UiPath.Scheduler.FluentMigrator.SqlServer;

namespace Enterprise.Tests.P112;

public class RedmineConnectorTests
{
    private const string Project = "{\"project\":{\"id\":5,\"identifier\":\"shop\",\"trackers\":[{\"id\":1,\"name\":\"Bug\"},{\"id\":2,\"name\":\"Feature\"}]}}";

    private static async Task<RedmineConnectionEntity> AddConnectionAsync(RedmineTestHost host, string requirementTypes = "[{\"Id\":2,\"Name\":\"Feature\"}]",
        DateTime? lastPolling = null, Guid? id = null)
    {
        using var scope = host.Provider.CreateScope();
        var db = host.Get<RedmineConnectorDbContext>(scope);
        var entity = new RedmineConnectionEntity
        {
            Id = id ?? Guid.NewGuid(), ServerUrl = host.RedmineUrl ?? "http://127.0.0.1:1", Username = "ann", Password = "terces", ProjectIdentifier = "shop", ProjectId = 5,
            TmProjectId = host.ProjectId, Token = Guid.NewGuid().ToString(), DefectType = "{\"Id\":1,\"Name\":\"Bug\"}", RequirementType = requirementTypes,
            TenantId = host.TenantId, PollingInterval = 300, LastRequirementsPolling = lastPolling,
        };
        db.Connections.Add(entity);
        await db.SaveChangesAsync();
        return entity;
    }

    private static async Task<RedmineRequirementEntity> AddRequirementAsync(RedmineTestHost host, Guid connectionId, int redmineId, Guid tmRequirementId)
    {
        using var scope = host.Provider.CreateScope();
        var db = host.Get<RedmineConnectorDbContext>(scope);
        var entity = new RedmineRequirementEntity { ConnectionId = connectionId, RedmineId = redmineId, TmRequirementId = tmRequirementId, TmProjectId = host.ProjectId, TenantId = host.TenantId };
        db.Requirements.Add(entity);
        await db.SaveChangesAsync();
        return entity;
    }

    private static T Read<T>(RedmineTestHost host, Func<RedmineConnectorDbContext, T> query)
    {
        using var scope = host.Provider.CreateScope();
        return query(host.Get<RedmineConnectorDbContext>(scope));
    }

    [Fact]
    public void Configuration_form_lists_its_fields_in_display_order_with_their_kinds()
    {
        var fields = new RedmineConnector().GetDefaultConfiguration().ToList();

        Assert.Equal(new[] { "serverUrl", "projectIdentifier", "username", "password", "pollingInterval", "defectType", "requirementType" }, fields.Select(f => f.Key));
        Assert.Equal(new[] { "serverUrl" }, fields.Where(f => f.IsMandatory).Select(f => f.Key));
        var password = fields[3];
        Assert.Equal(("Password", false), (password.ValueType, password.ShowInOverview));
        Assert.Equal(("Integer", (object)120), (fields[4].ValueType, fields[4].DefaultValue));
        Assert.Equal(("Select", "None"), (fields[5].ValueType, ((UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs.RedmineTrackerDto)fields[5].DefaultValue).Name));
        Assert.Equal("String", fields[6].ValueType);
    }

    /// <summary>
    /// A Redmine connector made in the app gets a connection with the form's defaults in the
    /// tenant; other connector types are left alone; deleting it removes the connection and its
    /// requirements.
    /// </summary>
    [Fact]
    public async Task Connector_created_in_the_app_gets_a_connection_with_the_defaults_until_it_is_deleted()
    {
        await using var host = new RedmineTestHost();
        var id = Guid.NewGuid();
        using (host.AsTenant())
        using (var scope = host.Provider.CreateScope())
        {
            var handler = scope.ServiceProvider.GetRequiredService<RedmineConnectionHandler>();
            await handler.Handle(new ConnectorCreated { Id = Guid.NewGuid(), Type = "Jira", ProjectId = host.ProjectId });
            await handler.Handle(new ConnectorCreated { Id = id, Type = "Redmine", ProjectId = host.ProjectId });
        }

        var connection = Read(host, db => db.Connections.IgnoreQueryFilters().Single());
        Assert.Equal((id, host.TenantId, host.ProjectId, 120), (connection.Id, connection.TenantId, connection.TmProjectId, connection.PollingInterval));
        Assert.Equal(("{\"Id\":-1,\"Name\":\"None\"}", "[]"), (connection.DefectType, connection.RequirementType));
        Assert.False(string.IsNullOrEmpty(connection.Token));

        await AddRequirementAsync(host, id, 7, Guid.NewGuid());
        using (host.AsTenant())
        using (var scope = host.Provider.CreateScope())
        {
            await scope.ServiceProvider.GetRequiredService<RedmineConnectionHandler>().Handle(new ConnectorDeleted { Id = id, Type = "Redmine" });
        }

        Assert.Equal((0, 0), Read(host, db => (db.Connections.IgnoreQueryFilters().Count(), db.Requirements.IgnoreQueryFilters().Count())));
    }

    private static RedmineConnectorController Controller(IServiceScope scope) => ActivatorUtilities.CreateInstance<RedmineConnectorController>(scope.ServiceProvider);

    private static JObject Form(string password, int pollingInterval = 300, string defectType = "Bug") => JObject.FromObject(new
    {
        serverUrl = "", username = "ann", password, projectIdentifier = "shop", pollingInterval,
        defectType = new { id = defectType == "None" ? -1 : 1, name = defectType },
        requirementType = defectType == "None" ? new object[0] : new object[] { new { id = 2, name = "Feature" } },
    });

    /// <summary>
    /// Saving the form checks the project on the server, stores the password protected and a new
    /// token, and tells the app which syncs the connection offers; a later save with the masked
    /// password keeps the stored one; reading masks it; deleting clears the settings.
    /// </summary>
    [Fact]
    public async Task Configuration_is_checked_against_the_server_stored_protected_and_cleared_on_delete()
    {
        await using var host = new RedmineTestHost();
        await host.ServeRedmineAsync(path => path.StartsWith("/projects/shop.json") ? (200, Project) : (404, ""));
        var connection = await AddConnectionAsync(host, requirementTypes: "[]");
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();
        var form = Form("secret");
        form["serverUrl"] = host.RedmineUrl;

        var saved = (OkObjectResult)(await Controller(scope).UpdateConfiguration(connection.Id, form)).Result;
        form["password"] = "***";
        await Controller(scope).CreateConfiguration(connection.Id, form);

        Assert.Equal("***", ((IEnumerable<FormFieldDto>)saved.Value).Single(f => f.Key == "password").DefaultValue);
        var stored = Read(host, db => db.Connections.IgnoreQueryFilters().Single());
        Assert.Equal(("terces", 5), (stored.Password, stored.ProjectId));
        Assert.False(string.IsNullOrEmpty(stored.Token));
        Assert.NotNull(stored.LastRequirementsPolling);
        var capabilities = host.Messages<UpdateConnectorCapabilities>();
        Assert.Equal(2, capabilities.Count);
        Assert.Equal((connection.Id, UpdateMode.CreateOrUpdate, true, true), (capabilities[0].Id, capabilities[0].UpdateMode, capabilities[0].SyncDefects, capabilities[0].SyncRequirements));

        var read = (OkObjectResult)(await Controller(scope).GetConfiguration(connection.Id)).Result;
        Assert.Equal(host.RedmineUrl, ((IEnumerable<FormFieldDto>)read.Value).Single(f => f.Key == "serverUrl").DefaultValue);

        Assert.IsType<NoContentResult>(await Controller(scope).DeleteConfiguration(connection.Id));
        var cleared = Read(host, db => db.Connections.IgnoreQueryFilters().Single());
        Assert.Equal(("", "", 120, "[]"), (cleared.ServerUrl, cleared.Token, cleared.PollingInterval, cleared.RequirementType));
        Assert.Null(cleared.LastRequirementsPolling);
    }

    [Fact]
    public async Task Configuration_without_any_tracker_or_polling_too_often_is_refused_and_nothing_is_stored()
    {
        await using var host = new RedmineTestHost();
        await host.ServeRedmineAsync(path => (404, ""));
        var connection = await AddConnectionAsync(host);
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();

        var form = Form("secret", pollingInterval: 60, defectType: "None");
        form["serverUrl"] = host.RedmineUrl;
        var refused = await Assert.ThrowsAsync<CustomValidationException>(() => Controller(scope).UpdateConfiguration(connection.Id, form));
        form = Form("secret");
        form["serverUrl"] = host.RedmineUrl;
        var unknownProject = await Assert.ThrowsAnyAsync<Exception>(() => Controller(scope).UpdateConfiguration(connection.Id, form));

        Assert.Equal(2, refused.Data.Count);
        Assert.IsType<ConnectorConfigurationException>(unknownProject);
        Assert.Equal("terces", Read(host, db => db.Connections.IgnoreQueryFilters().Single().Password));
        Assert.Empty(host.Messages<UpdateConnectorCapabilities>());
    }

    [Fact]
    public async Task Configuration_without_a_defect_type_is_refused_as_invalid()
    {
        await using var host = new RedmineTestHost();
        var connection = await AddConnectionAsync(host);
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();
        var form = Form("secret", defectType: null);
        form["serverUrl"] = "http://redmine.example";

        var refused = await Assert.ThrowsAsync<CustomValidationException>(() => Controller(scope).UpdateConfiguration(connection.Id, form));

        Assert.True(refused.Data.Contains(ErrorCodes.Validation_DefectType_Cannot_Be_Blank));
    }

    [Fact]
    public async Task Trackers_are_listed_with_the_stored_password_when_the_form_sends_the_mask()
    {
        await using var host = new RedmineTestHost();
        await host.ServeRedmineAsync(path => (200, Project));
        var connection = await AddConnectionAsync(host);
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();

        var result = await Controller(scope).GetTrackers(new UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands.FetchTrackersFromRedmine
        {
            ConnectionId = connection.Id, ServerUrl = host.RedmineUrl, Username = "ann", Password = "***", ProjectIdentifier = "shop",
        });

        var trackers = (IEnumerable<UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs.RedmineTrackerDto>)((OkObjectResult)result.Result).Value;
        Assert.Equal(new[] { (1, "Bug"), (2, "Feature") }, trackers.Select(t => (t.Id, t.Name)));
        Assert.Equal("Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("ann:secret")), host.RedmineRequests.Single().Authorization);
    }

    /// <summary>
    /// A defect command queues the creation for the background under the caller's tenant and
    /// correlation, and reports the defect as in progress at once.
    /// </summary>
    [Fact]
    public async Task Defect_command_queues_its_creation_and_reports_it_in_progress()
    {
        await using var host = new RedmineTestHost();
        var correlationId = Guid.NewGuid();
        var defectId = Guid.NewGuid();
        using (host.Accessor.SetScoped(c => c.WithTenant(host.TenantId, "acme").WithCorrelationId(correlationId)))
        {
            var handler = host.Provider.GetRequiredService<RedmineDefectHandler>();
            await handler.Handle(new UiPath.TestManagementHub.Connectors.ConnectorContract.Commands.CreateConnectorDefect { Id = defectId, ProjectId = host.ProjectId, Name = "Login fails", LinkedRequirements = new[] { Guid.NewGuid() } });
        }

        var task = Assert.Single(host.Tasks.Tasks);
        Assert.Equal((correlationId, host.TenantId), (task.CorrelationId, task.TenantId));
        Assert.Equal(defectId, JObject.Parse(task.Arguments)["TmDefectId"].ToObject<Guid>());
        var synced = Assert.Single(host.Messages<ConnectorDefectSynced>());
        Assert.Equal((defectId, SyncStatus.InProgress), (synced.Id, synced.SyncStatus));
    }

    private static async Task<ConnectorDefectSynced> CreateDefectAsync(RedmineTestHost host, Func<string, (int, string)> redmine)
    {
        await host.ServeRedmineAsync(redmine);
        var connection = await AddConnectionAsync(host);
        var linked = Guid.NewGuid();
        await AddRequirementAsync(host, connection.Id, 40, linked);
        await AddRequirementAsync(host, Guid.NewGuid(), 41, linked);
        host.DefectConnections.Add(connection.Id);
        host.Attachments.Add(new AttachmentContentDto { FileName = "log.txt", ContentType = "text/plain", Base64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("trace")) });
        var handler = host.Provider.GetRequiredService<RedmineCreateDefectBackgroundTaskHandler>();

        using var tenant = host.AsTenant();
        var result = await handler.ExecuteAsync(new RedmineCreateDefectBackgroundTaskArgs
        {
            Name = "Login fails", Description = "Steps", TmDefectId = Guid.NewGuid(), TmProjectId = host.ProjectId, TmTestCaseLogId = Guid.NewGuid(), LinkedTmRequirements = new[] { linked },
        }, new RedmineBackgroundTask { CorrelationId = Guid.NewGuid(), TenantId = host.TenantId });

        Assert.True(result.IsCompletedSuccessfully);
        return Assert.Single(host.Messages<ConnectorDefectSynced>());
    }

    /// <summary>
    /// The queued task creates the issue in the project's defect tracker, relates it to the
    /// linked requirements of the same connection, uploads the log and reports the issue.
    /// </summary>
    [Fact]
    public async Task Defect_task_creates_the_issue_relates_it_and_uploads_the_attachments()
    {
        await using var host = new RedmineTestHost();

        var synced = await CreateDefectAsync(host, path => path switch
        {
            "/projects/shop.json" => (200, Project),
            "/issues.json" => (201, "{\"issue\":{\"id\":42,\"subject\":\"Login fails\"}}"),
            "/uploads.json?filename=log.txt" => (201, "{\"upload\":{\"token\":\"7.abc\"}}"),
            _ => (201, "{}"),
        });

        Assert.Equal((SyncStatus.Success, "42", host.RedmineUrl + "/issues/42"), (synced.SyncStatus, synced.Key, synced.ExternalUrl));
        var requests = host.RedmineRequests.Select(r => (r.Method, r.PathAndQuery)).ToList();
        Assert.Contains(("POST", "/issues/42/relations.json"), requests);
        Assert.Contains("\"issue_to_id\":40", host.RedmineRequests.Single(r => r.PathAndQuery == "/issues/42/relations.json").Body.Replace(" ", ""));
        Assert.Contains(("PUT", "/issues/42.json"), requests);
        Assert.Equal(1, (int)JObject.Parse(host.RedmineRequests.Single(r => r.PathAndQuery == "/issues.json").Body)["issue"]["tracker_id"]);
    }

    [Fact]
    public async Task Defect_task_reports_a_failure_when_Redmine_refuses_the_issue()
    {
        await using var host = new RedmineTestHost();

        var synced = await CreateDefectAsync(host, path => path == "/projects/shop.json" ? (200, Project) : (422, "{}"));

        Assert.Equal((SyncStatus.Failed, null), (synced.SyncStatus, synced.Key));
    }

    private static string Page(params (int Id, string Subject, string Created, string Updated)[] issues) =>
        new JObject
        {
            ["total_count"] = issues.Length,
            ["issues"] = new JArray(issues.Select(i => new JObject { ["id"] = i.Id, ["subject"] = i.Subject, ["created_on"] = i.Created, ["updated_on"] = i.Updated })),
        }.ToString();

    /// <summary>
    /// A poll brings issues created since the last poll as new requirements and issues changed
    /// since then as updates of the linked ones, then moves the cutoff to the start of the poll.
    /// </summary>
    [Fact]
    public async Task Poll_brings_new_issues_as_requirements_and_changed_ones_as_updates()
    {
        await using var host = new RedmineTestHost();
        const string t1 = "2026-01-01T10:00:00Z", t2 = "2026-01-02T10:00:00Z";
        await host.ServeRedmineAsync(path =>
            path.Contains("offset=0") && path.Contains("created_on") ? (200, Page((8, "Checkout", t1, t1)))
            : path.Contains("offset=0") ? (200, Page((7, "Login v2", t1, t2)))
            : (200, Page()));
        var lastPoll = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        var connection = await AddConnectionAsync(host, lastPolling: lastPoll);
        var linked = Guid.NewGuid();
        await AddRequirementAsync(host, connection.Id, 7, linked);
        host.Tenants.Tenants[host.TenantId] = new UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs.TenantDto(host.TenantId, "acme", Guid.NewGuid(), "acme-account");
        var started = DateTime.UtcNow;

        BackgroundTaskResult result;
        using (host.AsTenant())
        {
            result = await host.Provider.GetRequiredService<RedmineRequirementsSyncBackgroundTaskHandler>()
                .ExecuteAsync(new RedminePollingSyncArgs { ConnectionId = connection.Id }, new RedmineBackgroundTask { TenantId = host.TenantId });
        }

        Assert.Same(BackgroundTaskResult.Ok, result);
        var created = Assert.Single(host.Messages<ConnectorRequirementCreated>());
        Assert.Equal(("Checkout", host.RedmineUrl + "/issues/8", host.ProjectId), (created.Name, created.ForeignReference, created.ProjectId));
        var updated = Assert.Single(host.Messages<ConnectorRequirementUpdated>());
        Assert.Equal((linked, "Login v2"), (updated.Id, updated.Name));
        Assert.Contains("created_on=%3E%3D2026-01-01T00:00:00Z", host.RedmineRequests[0].PathAndQuery);
        Assert.Contains("tracker_id=2", host.RedmineRequests[0].PathAndQuery);
        var requirements = Read(host, db => db.Requirements.IgnoreQueryFilters().Select(r => r.RedmineId).OrderBy(r => r).ToList());
        Assert.Equal(new[] { 7, 8 }, requirements);
        Assert.True(Read(host, db => db.Connections.IgnoreQueryFilters().Single().LastRequirementsPolling) >= started.AddSeconds(-1));
    }

    /// <summary>
    /// A poll of a connection that is gone, of an unknown tenant or without requirement trackers
    /// fails to be retried; during the tenant's maintenance it is put off by two minutes.
    /// </summary>
    [Fact]
    public async Task Poll_fails_for_a_missing_connection_tenant_or_tracker_and_waits_during_maintenance()
    {
        await using var host = new RedmineTestHost();
        var connection = await AddConnectionAsync(host);
        var withoutTrackers = await AddConnectionAsync(host, requirementTypes: "[{\"Id\":-1,\"Name\":\"None\"}]");
        var handler = host.Provider.GetRequiredService<RedmineRequirementsSyncBackgroundTaskHandler>();
        Task<BackgroundTaskResult> Poll(Guid id) => handler.ExecuteAsync(new RedminePollingSyncArgs { ConnectionId = id }, new RedmineBackgroundTask());

        var missing = await Poll(Guid.NewGuid());
        var unknownTenant = await Poll(connection.Id);
        host.Tenants.Tenants[host.TenantId] = new UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs.TenantDto(host.TenantId, "acme", Guid.NewGuid(), "acme-account");
        var noTrackers = await Poll(withoutTrackers.Id);
        host.Maintenance = new MaintenanceModeState(maintenanceActiveTenantKeys: new[] { host.TenantId });
        var inMaintenance = await Poll(connection.Id);

        foreach (var failed in new[] { missing, unknownTenant, noTrackers })
        {
            Assert.Equal((TaskResultStatus.Faulted, true), (failed.Status, failed.ShouldRetry));
        }
        Assert.IsType<CustomNotFoundException>(unknownTenant.Exception);
        Assert.Equal("RequirementType is empty or none", noTrackers.Exception.Message);
        Assert.Equal(TaskResultStatus.Continue, inMaintenance.Status);
        Assert.InRange(inMaintenance.ContinuationScheduledTime.Value, DateTime.UtcNow.AddSeconds(100), DateTime.UtcNow.AddSeconds(121));
        Assert.Empty(host.RedmineRequests);
    }

    /// <summary>
    /// The scheduler queues one poll per connection that the app still knows and that has a
    /// requirement tracker, a polling interval from now, under the connection's tenant; a second
    /// run adds none, and the tenant does not stay on the context.
    /// </summary>
    [Fact]
    public async Task Scheduler_queues_one_poll_per_known_connection_with_requirement_trackers()
    {
        await using var host = new RedmineTestHost();
        var polled = await AddConnectionAsync(host);
        var removedInApp = await AddConnectionAsync(host);
        var withoutTrackers = await AddConnectionAsync(host, requirementTypes: "[]");
        host.CoreConnectors.AddRange(new[] { polled, withoutTrackers }.Select(c => new ConnectorDto { Id = c.Id, TypeAsString = "Redmine" }));
        var scheduler = host.Provider.GetRequiredService<RedmineBackgroundTaskSchedulerService>();

        await scheduler.ExecuteAsync(new RedmineTaskSchedulerArgs(), new RedmineBackgroundTask());
        await scheduler.ExecuteAsync(new RedmineTaskSchedulerArgs(), new RedmineBackgroundTask());

        var task = Assert.Single(host.Tasks.Tasks);
        Assert.Equal((RedmineRequirementsSyncBackgroundTaskHandler.HandlerName, polled.Id, host.TenantId), (task.HandlerType, task.CorrelationId, task.TenantId));
        Assert.Equal(polled.Id, JObject.Parse(task.Arguments)["ConnectionId"].ToObject<Guid>());
        Assert.InRange(task.ScheduledTime, DateTime.UtcNow.AddSeconds(290), DateTime.UtcNow.AddSeconds(301));
        Assert.Null(host.Accessor.OperationContext.TenantKey);
    }

    private static BackgroundTaskExecutionContext Completed(RedmineTestHost host, RedmineBackgroundTask task, BackgroundTaskResult result) =>
        new BackgroundTaskExecutionContext(task, host.Tasks).SetResult(result);

    /// <summary>
    /// After each poll the next one of the same connection is queued a polling interval after the
    /// last one was due; a failure other than the server's is sent to telemetry.
    /// </summary>
    [Fact]
    public async Task Finished_poll_queues_the_next_one_of_its_connection()
    {
        await using var host = new RedmineTestHost();
        var connection = await AddConnectionAsync(host);
        var due = new DateTime(2026, 1, 1, 10, 0, 0, DateTimeKind.Utc);
        var done = new RedmineBackgroundTask { Id = 1, CorrelationId = connection.Id, ScheduledTime = due, HandlerType = RedmineRequirementsSyncBackgroundTaskHandler.HandlerName, Arguments = "{}" };
        using var scope = host.Provider.CreateScope();
        var interceptor = scope.ServiceProvider.GetServices<IBackgroundTaskInterceptor<RedmineBackgroundTask>>().OfType<RedmineRequirementsSyncServiceInterceptor>().Single();

        await interceptor.HandleTaskCompletedAsync(Completed(host, done, BackgroundTaskResult.Ok));
        await interceptor.HandleTaskCompletedAsync(Completed(host, done, BackgroundTaskResult.Failed(new HttpRequestException("down"))));
        await interceptor.HandleTaskCompletedAsync(Completed(host, done, BackgroundTaskResult.Failed(new InvalidOperationException("broken"))));

        Assert.Equal(3, host.Tasks.Tasks.Count);
        Assert.All(host.Tasks.Tasks, t => Assert.Equal((connection.Id, host.TenantId, due.AddSeconds(300), RedmineRequirementsSyncBackgroundTaskHandler.HandlerName),
            (t.CorrelationId.Value, t.TenantId.Value, t.ScheduledTime, t.HandlerType)));
        Assert.All(host.Tasks.Tasks, t => Assert.Equal(connection.Id, JObject.Parse(t.Arguments)["ConnectionId"].ToObject<Guid>()));
        var events = host.Telemetry.Calls.Where(c => c.Method == "TrackEvent").Select(c => (string)c.Args[0]).ToList();
        Assert.Equal(new[] { "Http.Success", "Http.Failure" }, events);
    }

    /// <summary>
    /// At start the scheduler task is queued once; when a run of it ends for good, the next run is
    /// queued two minutes later unless one is waiting.
    /// </summary>
    [Fact]
    public async Task Scheduler_is_queued_at_start_and_again_after_a_run_that_ended()
    {
        await using var host = new RedmineTestHost();
        using var scope = host.Provider.CreateScope();
        var initializer = scope.ServiceProvider.GetServices<UiPath.TestManagementHub.Common.BackgroundTasks.IBackgroundTaskInitializer>().OfType<RedmineTasksInitializer>().Single();

        await initializer.InitializeAsync(default);
        await initializer.InitializeAsync(default);

        var first = Assert.Single(host.Tasks.Tasks);
        Assert.Equal("RedmineBackgroundTaskScheduler", first.HandlerType);
        Assert.InRange(first.ScheduledTime, DateTime.UtcNow.AddSeconds(110), DateTime.UtcNow.AddSeconds(121));

        var interceptor = scope.ServiceProvider.GetServices<IBackgroundTaskInterceptor<RedmineBackgroundTask>>().OfType<RedmineBackgroundTaskSchedulerServiceInterceptor>().Single();
        var context = Completed(host, first, BackgroundTaskResult.Failed(new InvalidOperationException("broken")));
        context.Arguments = new RedmineTaskSchedulerArgs();
        await interceptor.HandleTaskCompletedAsync(context);
        Assert.Single(host.Tasks.Tasks);

        first.Status = BackgroundTaskStatus.Faulted;
        await interceptor.HandleTaskCompletedAsync(context);

        var next = host.Tasks.Tasks.Last();
        Assert.Equal((2, first.CorrelationId, "RedmineBackgroundTaskScheduler"), (host.Tasks.Tasks.Count, next.CorrelationId, next.HandlerType));
    }

    /// <summary>
    /// A requirement made in the app from a Redmine issue is linked to it; deleting or unlinking
    /// it there drops the link, while events of other requirements change nothing.
    /// </summary>
    [Fact]
    public async Task Requirement_events_of_the_app_link_and_drop_the_issue_requirements()
    {
        await using var host = new RedmineTestHost();
        var connection = await AddConnectionAsync(host);
        var requirement = await AddRequirementAsync(host, connection.Id, 7, Guid.Empty);
        var other = await AddRequirementAsync(host, connection.Id, 8, Guid.Empty);
        var tmRequirement = Guid.NewGuid();
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();
        var handler = scope.ServiceProvider.GetRequiredService<RedmineRequirementHandler>();

        await handler.Handle(new RequirementCreated { Id = Guid.NewGuid() });
        await handler.Handle(new RequirementCreated { Id = tmRequirement, ConnectorRequirementId = requirement.Id });
        Assert.Equal(tmRequirement, Read(host, db => db.Requirements.IgnoreQueryFilters().Single(r => r.Id == requirement.Id).TmRequirementId));

        await handler.Handle(new RequirementDeleted { Id = tmRequirement, ConnectorRequirementId = requirement.Id });
        await handler.Handle(new RequirementUnlinked { Id = Guid.NewGuid(), ConnectorRequirementId = Guid.Empty });

        Assert.Equal(new[] { other.Id }, Read(host, db => db.Requirements.IgnoreQueryFilters().Select(r => r.Id).ToList()));
    }

    [Fact]
    public async Task Defect_figures_of_a_Redmine_connection_are_not_offered()
    {
        var service = new RedmineDefectKPIService();

        var figures = await service.GetDefectKPIsAsync(Guid.NewGuid());

        Assert.Equal(("Redmine", ConnectorKPIStatus.None), (service.ConnectorType, figures.Status));
    }

    /// <summary>
    /// The migrations, by version, make the connector's schema with its connection and
    /// requirement tables and its task table, and give the task table its steps in the order
    /// that the scheduler checks.
    /// </summary>
    [Fact]
    public void Migrations_make_the_connector_schema_and_its_task_table_in_order()
    {
        var migrations = typeof(RedmineConnector).Assembly.GetTypes()
            .Where(t => typeof(IMigration).IsAssignableFrom(t) && !t.IsAbstract)
            .OrderBy(t => t.GetCustomAttributes(typeof(MigrationAttribute), false).Cast<MigrationAttribute>().Single().Version);
        var expressions = new List<IMigrationExpression>();
        foreach (var type in migrations)
        {
            var context = new MigrationContext(null, null, null);
            ((IMigration)Activator.CreateInstance(type)).GetUpExpressions(context);
            expressions.AddRange(context.Expressions);
        }

        Assert.Equal("tmredmine", expressions.OfType<CreateSchemaExpression>().Single().SchemaName);
        Assert.Equal(new[] { "Connections", "Requirements" }, expressions.OfType<CreateTableExpression>().Select(t => t.TableName));
        Assert.Contains(expressions.OfType<ExecuteSqlStatementExpression>(), e => e.SqlStatement.Contains("CREATE TABLE tmredmine.BackgroundTasks("));
        Assert.Contains(expressions.OfType<CreateColumnExpression>(), c => (c.TableName, c.Column.Name) == ("Connections", "LastRequirementsPolling"));
        BackgroundTaskMigrationValidator.Validate<RedmineBackgroundTask>(typeof(RedmineConnector).Assembly);
    }
}
