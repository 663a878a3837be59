using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Enterprise.Tests.P344;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using UiPath.Orchestrator.Web.ApplicationInsights.BackgroundTasks;
using UiPath.Orchestrator.Web.ApplicationInsights.TelemetryInitializers;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.Scheduler.Core.ComponentResolution;
using Xunit;

namespace Enterprise.Tests.P206;

public class InstrumentationTests
{
    private sealed class Channel : ITelemetryChannel
    {
        public List<ITelemetry> Sent { get; } = new List<ITelemetry>();

        public bool? DeveloperMode { get; set; }

        public string EndpointAddress { get; set; }

        public void Send(ITelemetry item) => Sent.Add(item);

        public void Flush()
        {
        }

        public void Dispose()
        {
        }
    }

    [Fact]
    public async Task A_resolved_task_handler_runs_inside_a_dependency_operation_that_records_the_task_and_its_failure()
    {
        var channel = new Channel();
        var telemetry = new TelemetryClient(new TelemetryConfiguration { TelemetryChannel = channel, ConnectionString = "InstrumentationKey=00000000-0000-0000-0000-000000000000" });
        using var container = new WindsorContainer();
        var handler = new ReportHandler();
        container.Register(Component.For<ReportHandler>().Instance(handler).Named("P344.Report"));
        var factory = new InstrumentedBackgroundTaskHandlerFactory(container, telemetry);

        var instrumented = (IBackgroundTaskHandler<ReportArgs, IBackgroundTaskRuntimeInfo>)factory.Create(new ComponentResolutionArgs("P344.Report"));
        var task = new BackgroundTaskInfo { Id = 12, RetryCount = 2, ScheduledTime = DateTime.UtcNow.AddSeconds(-30) };
        var ok = await instrumented.ExecuteAsync(new ReportArgs { Name = "daily" }, task);
        handler.Failure = new InvalidOperationException("boom");
        var failed = await instrumented.ExecuteAsync(new ReportArgs { Name = "weekly" }, task);

        Assert.True(ok.IsCompletedSuccessfully);
        Assert.Equal(new[] { "daily" }, handler.Reports);
        Assert.False(failed.IsCompletedSuccessfully);
        var operations = channel.Sent.OfType<DependencyTelemetry>().ToList();
        Assert.Equal(2, operations.Count);
        Assert.All(operations, x => Assert.Equal("BackgroundTasks", x.Type));
        Assert.Equal("2", operations[0].Properties["BackgroundTasks.RetryCount"]);
        Assert.True(int.Parse(operations[0].Properties["BackgroundTasks.Delay"]) >= 29);
        Assert.Equal(new bool?[] { true, false }, operations.Select(x => x.Success));
        Assert.Null(factory.Create(new ComponentResolutionArgs("P344.Missing")));
        Assert.Throws<NotSupportedException>(() => factory.GetHandlerRegisteredType(new ComponentResolutionArgs("P344.Missing")));
    }

    [Fact]
    public void System_job_operations_are_always_kept_by_sampling()
    {
        var system = new DependencyTelemetry { Type = "Quartz_System" };
        var user = new DependencyTelemetry { Type = "Quartz_User" };
        var initializer = new CustomSamplingInitializer();

        initializer.Initialize(system);
        initializer.Initialize(user);

        Assert.Equal(100, ((ISupportSampling)system).SamplingPercentage);
        Assert.Null(((ISupportSampling)user).SamplingPercentage);
    }
}
