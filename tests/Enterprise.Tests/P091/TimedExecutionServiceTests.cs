using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.TestManagementHub.WebApiCommon.BackgroundServices;
using Xunit;

namespace Enterprise.Tests.P091;

public class TimedExecutionServiceTests
{
    private sealed class Poller : TimedExecutionService
    {
        public int Runs;
        public readonly TaskCompletionSource ThirdRun = new();
        public Poller() : base(TimeSpan.FromMilliseconds(5), NullLogger.Instance) { }
        protected override Task OnExecuteCallbackAsync(CancellationToken ct)
        {
            if (Interlocked.Increment(ref Runs) == 3) ThirdRun.TrySetResult();
            if (Runs == 1) throw new InvalidOperationException("first poll fails");
            return Task.CompletedTask;
        }
    }

    [Fact]
    public async Task Polling_goes_on_after_a_failed_run_and_ends_when_the_host_stops()
    {
        var poller = new Poller();
        await poller.StartAsync(CancellationToken.None);

        await poller.ThirdRun.Task.WaitAsync(TimeSpan.FromSeconds(10));
        await poller.StopAsync(CancellationToken.None);
        var runsAtStop = poller.Runs;
        await Task.Delay(50);

        Assert.Equal(runsAtStop, poller.Runs);
        Assert.True(poller.ExecuteTask.IsCompletedSuccessfully);
    }
}
