using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P091;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.Telemetry.Abstractions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.TestManagement.Abstractions.Settings;
using UiPath.TestManagementHub.WebAPI.Telemetry;
using UiPath.TestManagementHub.WebAPI.Telemetry.BusinessTelemetry;
using UiPath.TestManagementHub.WebAPI.Telemetry.BusinessTelemetry.Scheduler;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;
using Xunit;

namespace Enterprise.Tests.P231;

/// <summary>
/// The hub's telemetry as its start-up registers it (AddTmhTelemetry from the settings), with the
/// Application Insights channel kept in memory and the business queries answered by rows given here.
/// </summary>
public class TmhTelemetryTests
{
    private static readonly Guid Installation = Guid.NewGuid();

    private sealed class Channel : ITelemetryChannel
    {
        public ConcurrentQueue<ITelemetry> Items { get; } = new();
        public bool? DeveloperMode { get; set; }
        public string EndpointAddress { get; set; }
        public void Send(ITelemetry item) => Items.Enqueue(item);
        public void Flush() { }
        public void Dispose() { }
    }

#pragma warning disable CS0618 // the Application Insights options read the web host's environment under its old name
    private sealed class Environment : Microsoft.AspNetCore.Hosting.IHostingEnvironment
    {
        public string EnvironmentName { get; set; } = "Test";
        public string ApplicationName { get; set; } = "TestManager";
        public string WebRootPath { get; set; } = AppContext.BaseDirectory;
        public Microsoft.Extensions.FileProviders.IFileProvider WebRootFileProvider { get; set; } = new Microsoft.Extensions.FileProviders.NullFileProvider();
        public string ContentRootPath { get; set; } = AppContext.BaseDirectory;
        public Microsoft.Extensions.FileProviders.IFileProvider ContentRootFileProvider { get; set; } = new Microsoft.Extensions.FileProviders.NullFileProvider();
    }
#pragma warning restore CS0618

    private sealed class InstallationData : IInstallationDataSettingsProvider
    {
        public InstallationDataSettings Get() => new() { Id = Installation };
        public Task InitializeAsync() => Task.CompletedTask;
    }

    /// <summary>
    /// Each query answers one row per tenant, but the one naming [tmusr].[Users], which fails.
    /// </summary>
    private sealed class Rows : ITelemetrySqlCommandExecutor
    {
        public Task<T> Execute<T>(string sql, IDictionary<string, object> parameters, Func<DbDataReader, Task<object>> parser = null)
        {
            if (sql.Contains("[tmusr].[Users]"))
                throw new InvalidOperationException("no such table");
            var rows = new[] { "t1", "t2" }.Select(t => new TelemetryEventData
            {
                CustomDimensions = { ["TenantId"] = t, ["OrganizationId"] = "o1" },
                CustomMetrics = { ["Total"] = 5 },
            }).ToList();
            return Task.FromResult((T)(object)rows);
        }
    }

    private sealed class Events : ITmhBusinessTelemetry
    {
        public List<BusinessEvent> Sent { get; } = new();
        public void TrackBusinessEvent(BusinessEvent businessEvent) => Sent.Add(businessEvent);
    }

    private static ServiceProvider Services(TmhTelemetryConfiguration settings, Action<IServiceCollection> replace = null)
    {
        var services = TmhTestServices.Create();
        services.AddHttpContextAccessor();
#pragma warning disable CS0618
        services.AddSingleton<Microsoft.AspNetCore.Hosting.IHostingEnvironment, Environment>();
#pragma warning restore CS0618
        services.AddSingleton<IInstallationDataSettingsProvider, InstallationData>();
        services.Configure<TmhTelemetryConfiguration>(c => c.BusinessTelemetryEnabled = settings?.BusinessTelemetryEnabled == true);
        services.Configure<TelemetrySettings>(_ => { });
        services.Configure<PlatformConfiguration>(_ => { });
        services.AddTmhTelemetry(settings, new TelemetrySettings());
        replace?.Invoke(services);
        return services.BuildServiceProvider();
    }

    [Fact]
    public async Task A_background_operation_sends_one_dependency_record_of_its_kind_and_outcome()
    {
        var channel = new Channel();
        using var services = Services(
            new TmhTelemetryConfiguration { Enabled = true, TechnicalTelemetryEnabled = true, Key = Guid.NewGuid().ToString(), Provider = "AppInsights" },
            s => s.AddSingleton<ITelemetryChannel>(channel));
        using var scope = services.CreateScope();
        var telemetry = scope.ServiceProvider.GetRequiredService<ITmhTelemetry>();

        await telemetry.TrackOperation("BackgroundTask:SyncArgs", InstrumentedOperationType.Trace, () =>
        {
            telemetry.AppInsightsContext.Success(false);
            telemetry.AppInsightsContext.MetricsAndProperties.Properties["error.message"] = "remote refused";
            return Task.CompletedTask;
        });

        var dependency = Assert.Single(channel.Items.OfType<DependencyTelemetry>(), d => d.Name == "BackgroundTask:SyncArgs");
        Assert.Equal("Trace", dependency.Type);
        Assert.False(dependency.Success);
        Assert.Equal("remote refused", dependency.Properties["error.message"]);
        Assert.Equal(Installation.ToString(), dependency.Properties["InstallationId"]);
    }

    [Fact]
    public async Task With_telemetry_off_operations_run_untracked()
    {
        using var services = Services(new TmhTelemetryConfiguration { Enabled = false, TechnicalTelemetryEnabled = true });
        using var scope = services.CreateScope();
        var telemetry = scope.ServiceProvider.GetRequiredService<ITmhTelemetry>();
        var ran = false;

        await telemetry.TrackOperation("BackgroundTask:SyncArgs", InstrumentedOperationType.Trace, () => { ran = true; return Task.CompletedTask; });

        Assert.True(ran);
        Assert.IsType<NullTelemetry>(telemetry);
        Assert.IsType<NullTelemetry>(scope.ServiceProvider.GetRequiredService<ITmhBusinessTelemetry>());
    }

    [Fact]
    public async Task The_business_task_sends_one_event_a_tenant_for_each_query_and_goes_on_past_a_failing_one()
    {
        var events = new Events();
        using var services = Services(
            new TmhTelemetryConfiguration { Enabled = true, BusinessTelemetryEnabled = true },
            s => s.AddSingleton<ITmhBusinessTelemetry>(events).AddSingleton<ITelemetrySqlCommandExecutor, Rows>());
        using var scope = services.CreateScope();
        var handler = ActivatorUtilities.CreateInstance<BusinessTelemetryBackgroundTaskHandler>(scope.ServiceProvider);
        var day = new DateTime(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc);

        await handler.ExecuteAsync(new BusinessTelemetryBackgroundTaskArgs { MetricsDate = day }, new UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks.CoreBackgroundTask());

        var projects = events.Sent.Where(e => e.EventName == "Db.Projects").ToList();
        Assert.Equal(new[] { "t1", "t2" }, projects.Select(e => e.Properties["TenantId"]));
        Assert.All(projects, e => Assert.Equal(5, e.Metrics["Total"]));
        Assert.Equal(day.ToString("u"), projects[0].Properties["MetricsDate"]);
        Assert.DoesNotContain(events.Sent, e => e.EventName == "Db.Users");
        Assert.Contains(events.Sent, e => e.EventName == "Db.Tenants" && e.Properties["OrganizationId"] == "o1");
    }
}
