using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Castle.Core.Logging;
using UiPath.Orchestrator.Tasks.DataAccess;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.SubscriberForwarders;
using Xunit;

namespace Enterprise.Tests.P155
{
    public class ActionForwarderWorkerTests
    {
        private sealed class Forwarder : ILedgerSubscriberForwarder
        {
            public string Calls = "";
            public Exception StartFailure;

            public Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken)
            {
                Calls += "start;";
                return StartFailure == null ? Task.FromResult(LedgerTaskStatus.Success) : Task.FromException<LedgerTaskStatus>(StartFailure);
            }

            public Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken)
            {
                Calls += "stop;";
                return Task.FromResult(LedgerTaskStatus.Success);
            }
        }

        [Fact]
        public async Task Worker_starts_and_stops_the_forwarder_with_the_host()
        {
            var forwarder = new Forwarder();
            var worker = new ActionForwarderBackgroudWorker(forwarder, NullLogger.Instance);

            await worker.StartAsync(CancellationToken.None);
            await worker.StopAsync(CancellationToken.None);

            Assert.Equal("start;stop;", forwarder.Calls);
        }

        [Fact]
        public async Task A_failed_start_is_logged_and_handed_to_the_host()
        {
            var failure = new InvalidOperationException("no connection");
            var log = new MemoryStream();
            var worker = new ActionForwarderBackgroudWorker(new Forwarder { StartFailure = failure }, new StreamLogger("worker", log));

            Assert.Same(failure, await Assert.ThrowsAsync<InvalidOperationException>(() => worker.StartAsync(CancellationToken.None)));
            Assert.Contains("Unable to start the action forwarder worker.", Encoding.UTF8.GetString(log.ToArray()));
        }
    }
}
