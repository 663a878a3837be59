using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.SignalR.Services;
using Xunit;

namespace Enterprise.Tests.P157
{
    public class ExecutionLifetimeSupervisorTests
    {
        [Fact]
        public async Task SilentPeerStopsAfterTheTimeoutCountedFromTheLastReset()
        {
            var stops = new ConcurrentQueue<Exception>();
            using var supervisor = new ExecutionLifetimeSupervisor(e => { stops.Enqueue(e); return Task.CompletedTask; });

            await supervisor.ResetTimerAsync(600, "Peer not available");
            await Task.Delay(400);
            await supervisor.ResetTimerAsync("Peer inactive timeout.");
            // Past the first deadline, before the second.
            await Task.Delay(400);
            Assert.Empty(stops);

            for (var waited = 0; stops.IsEmpty && waited < 3000; waited += 50)
            {
                await Task.Delay(50);
            }
            var stop = Assert.Single(stops);
            Assert.IsType<CommunicationException>(stop);
            Assert.Equal("Peer inactive timeout.", stop.Message);
        }

        [Fact]
        public async Task WithoutATimeoutEveryResetStopsAtOnce()
        {
            var stops = new ConcurrentQueue<Exception>();
            using var supervisor = new ExecutionLifetimeSupervisor(e => { stops.Enqueue(e); return Task.CompletedTask; });

            await supervisor.ResetTimerAsync(0, "Peer not available");
            await supervisor.ResetTimerAsync("Peer connection dropped");

            Assert.False(supervisor.IsTimerEnabled);
            Assert.Equal(new[] { "Peer not available", "Peer connection dropped" }, Array.ConvertAll(stops.ToArray(), e => e.Message));
        }
    }
}
