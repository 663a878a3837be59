using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Castle.Core.Logging;
using UiPath.Orchestrator.Authorization.DataSyncing.BackgroundWorker;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.SubscriberForwarders;
using Xunit;

namespace Enterprise.Tests.P387
{
    public class AuthorizationDataSyncingWorkerTests
    {
        private sealed class Forwarder : ILedgerSubscriberForwarder
        {
            public Exception StartFailure { get; set; }
            public List<string> Calls { get; } = new();

            public Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken)
            {
                Calls.Add("start");
                return StartFailure == null ? Task.FromResult(default(LedgerTaskStatus)) : Task.FromException<LedgerTaskStatus>(StartFailure);
            }

            public Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken)
            {
                Calls.Add("stop");
                return Task.FromResult(default(LedgerTaskStatus));
            }
        }

        [Fact]
        public async Task The_worker_starts_and_stops_the_forwarder_with_the_host()
        {
            var forwarder = new Forwarder();
            var worker = new AuthorizationDataSyncingBackgroundWorker(forwarder, NullLogger.Instance);

            await worker.StartAsync(CancellationToken.None);
            await worker.StopAsync(CancellationToken.None);

            Assert.Equal(new[] { "start", "stop" }, forwarder.Calls);
        }

        [Fact]
        public async Task A_forwarder_that_cannot_start_is_logged_and_fails_the_host_start()
        {
            var log = new MemoryStream();
            var worker = new AuthorizationDataSyncingBackgroundWorker(
                new Forwarder { StartFailure = new InvalidOperationException("ledger down") },
                new StreamLogger("authorization", log));

            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => worker.StartAsync(CancellationToken.None));

            Assert.Equal("ledger down", error.Message);
            Assert.Contains("Unable to start the authorization syncing forwarder worker.", Encoding.UTF8.GetString(log.ToArray()));
        }
    }
}
