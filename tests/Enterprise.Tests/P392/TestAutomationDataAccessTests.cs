using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.MultiTenancy;
using Abp.Threading.BackgroundWorkers;
using Castle.MicroKernel.Registration;
using Enterprise.Tests.P007;
using Enterprise.Tests.P126;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.TestSupport;
using UiPath.Orchestrator.Storage;
using UiPath.Orchestrator.TestAutomation.DataAccess;
using UiPath.Orchestrator.TestAutomation.DataAccess.Abstractions;
using UiPath.Orchestrator.TestAutomation.DataAccess.BackgroundTasks.Handlers;
using UiPath.Orchestrator.TestAutomation.DataAccess.Ledger;
using UiPath.Orchestrator.TestAutomation.DataAccess.Utils;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Storage.Client;
using Xunit;

namespace Enterprise.Tests.P392;

public sealed class TestAutomationDataAccessTests
{
    private sealed class Row : Entity<long>
    {
        public string Text { get; set; }
    }

    private static ITestAutomationBackgroundTaskRuntimeInfo Task(int? tenantId) =>
        Proxy.Of<ITestAutomationBackgroundTaskRuntimeInfo>(call => call.Method.Name == "get_TenantId" ? tenantId : null);

    private static (ExecutionArtifactsCleanupHandler Handler, List<string> Cleaned) CleanupHandler(Func<string, bool> fails = null)
    {
        var cleaned = new List<string>();
        var client = Proxy.Of<IStorageClient>(call =>
        {
            var path = ((CleanupFilesRequest)call.Arguments[0]).Location.ToString();
            if (fails?.Invoke(path) == true)
            {
                return System.Threading.Tasks.Task.FromException(new InvalidOperationException("cannot clean " + path));
            }

            cleaned.Add(path);
            return System.Threading.Tasks.Task.CompletedTask;
        });
        var tenants = Proxy.Of<ITenantCache>(call => new UiTenantCacheItem { Id = (int)call.Arguments[0], Key = "key-" + call.Arguments[0] });
        var persistence = new TestAutomationPersistenceStorage(tenants, new StorageManager(client));
        return (new ExecutionArtifactsCleanupHandler(null, Castle.Core.Logging.NullLogger.Instance, persistence, new TestSetExecutionStorage(persistence)), cleaned);
    }

    [Fact]
    public async Task Cleanup_removes_each_executions_persisted_folder_from_the_tenants_storage()
    {
        var (handler, cleaned) = CleanupHandler();
        var first = Guid.NewGuid();
        var second = Guid.NewGuid();

        var result = await handler.ExecuteAsync(new ExecutionArtifactsCleanupArgs { TestSetExecutionKeys = new[] { first, second } }, Task(3));

        Assert.Same(BackgroundTaskResult.Ok, result);
        Assert.Equal(2, cleaned.Count);
        Assert.Contains("key-3", cleaned[0]);
        Assert.Contains($"TestAutomationPersistence/{first}", cleaned[0]);
        Assert.Contains($"TestAutomationPersistence/{second}", cleaned[1]);
        Assert.Same(BackgroundTaskResult.Ok, await handler.ExecuteAsync(new ExecutionArtifactsCleanupArgs { TestSetExecutionKeys = new[] { first } }, Task(null)));
    }

    [Fact]
    public async Task Cleanup_tries_every_execution_then_raises_one_failure_as_is_and_several_together()
    {
        var failing = Guid.NewGuid();
        var other = Guid.NewGuid();
        var (one, cleaned) = CleanupHandler(path => path.Contains(failing.ToString()));
        var (all, _) = CleanupHandler(_ => true);

        await Assert.ThrowsAsync<InvalidOperationException>(() => one.ExecuteAsync(new ExecutionArtifactsCleanupArgs { TestSetExecutionKeys = new[] { failing, other } }, Task(1)));
        Assert.Single(cleaned);
        var both = await Assert.ThrowsAsync<AggregateException>(() => all.ExecuteAsync(new ExecutionArtifactsCleanupArgs { TestSetExecutionKeys = new[] { failing, other } }, Task(1)));
        Assert.Equal(2, both.InnerExceptions.Count);
    }

    [Fact]
    public void The_configuration_reads_the_settings_and_the_testing_one_takes_the_debug_values_over_them()
    {
        var settings = new SettingsProvider();
        settings.AppSettings["TestAutomation.ModuleEnabled"] = "true";
        settings.AppSettings["TestAutomation.TestSetExecutionTimeoutMinutes"] = "60";
        settings.AppSettings["SystemJobs.DataRetentionPolicies.BatchSize"] = "200";
        var debugValues = new Dictionary<string, string> { ["TestAutomation.TestSetExecutionTimeoutMinutes"] = "5", ["TestAutomation.TestSetExecutionSyncFinalAttemptMinutes"] = "x" };
        var debug = Proxy.Of<IDebugTraceValues>(call =>
        {
            var found = debugValues.TryGetValue((string)call.Arguments[0], out var value);
            call.Arguments[1] = value;
            return found;
        });

        var config = TestAutomationConfig.FromConfig(settings);
        var testing = new TestAutomationTestingConfig(settings, debug).Value;

        Assert.Equal((true, 60, 200, 15), (config.ModuleEnabled, config.TestSetExecutionTimeoutMinutes, config.DataRetentionDeleteBatchSize, config.TestSetExecutionSyncIntervalMinutes));
        Assert.Equal((5, 1), (testing.TestSetExecutionTimeoutMinutes, testing.TestSetExecutionSyncFinalAttemptMinutes));
    }

    [Fact]
    public void Updating_a_collection_keeps_the_modified_items_drops_the_missing_ones_and_adds_the_new_ones()
    {
        var stored = new List<Row> { new() { Id = 1, Text = "a" }, new() { Id = 2, Text = "b" } };
        var incoming = new List<Row> { new() { Id = 2, Text = "B" }, new() { Text = "c" } };

        var (modified, added) = incoming.BuildItemsState();
        var (updated, removed) = stored.Update(added, modified, (source, target) => target.Text = source.Text, row => row.Text += "!");

        Assert.Equal(new[] { "B", "c!" }, updated.Select(r => r.Text));
        Assert.Equal(1, Assert.Single(removed).Id);
    }

    [Fact]
    public void The_event_hub_worker_is_added_once_then_started_and_stopped_as_the_switch_changes()
    {
        var options = new Monitor();
        var workers = new List<IBackgroundWorker>();
        var calls = new List<string>();
        var publisher = Proxy.Of<ITestAutomationEventHubPublisherService>(call => { calls.Add(call.Method.Name); return null; });
        using var ioc = new IocManager();
        ioc.IocContainer.Register(
            Component.For<IOptionsMonitor<TestAutomationEventHubOptions>>().Instance(options),
            Component.For<Castle.Core.Logging.ILogger>().Instance(Castle.Core.Logging.NullLogger.Instance),
            Component.For<ITestAutomationEventHubPublisherService>().Instance(publisher),
            Component.For<IBackgroundWorkerManager>().Instance(Proxy.Of<IBackgroundWorkerManager>(call => { workers.Add((IBackgroundWorker)call.Arguments[0]); return null; })));
        var monitor = new TestAutomationEventHubOptionsMonitor(ioc);

        monitor.Initialize();
        Assert.Empty(workers);
        options.Change(true);
        options.Change(true);
        options.Change(false);
        options.Change(true);

        Assert.Single(workers);
        Assert.Equal(new[] { "Stop", "Start" }, calls);
    }

    private sealed class Monitor : IOptionsMonitor<TestAutomationEventHubOptions>
    {
        private Action<TestAutomationEventHubOptions, string> _listener;

        public TestAutomationEventHubOptions CurrentValue { get; private set; } = new();

        public TestAutomationEventHubOptions Get(string name) => CurrentValue;

        public IDisposable OnChange(Action<TestAutomationEventHubOptions, string> listener)
        {
            _listener = listener;
            return null;
        }

        public void Change(bool enabled)
        {
            CurrentValue = new TestAutomationEventHubOptions { EventHubIntegrationEnabled = enabled };
            _listener?.Invoke(CurrentValue, null);
        }
    }
}
