using System;
using System.Collections.Concurrent;
using System.Diagnostics;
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

            await supervisor.ResetTimerAsync(2000, "Peer not available");
            await Task.Delay(1000);
            var sinceReset = Stopwatch.StartNew();
            await supervisor.ResetTimerAsync("Peer inactive timeout.");

            for (var waited = 0; stops.IsEmpty && waited < 10000; waited += 50)
            {
                await Task.Delay(50);
            }
            // Not before the timeout counted from the last reset.
            Assert.True(sinceReset.ElapsedMilliseconds >= 1900, sinceReset.ElapsedMilliseconds.ToString());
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
