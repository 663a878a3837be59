using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LiteDB;
using UiPath.Service.Orchestrator.Core;
using UiPath.Service.Orchestrator.Logging;
using Xunit;

namespace Enterprise.Tests.P332
{
    public class PersistentLogBatchingTests
    {
        public class LogEntry
        {
            public ObjectId Id { get; set; }
            public string Message { get; set; }
        }

        private sealed class Settings : IPersistentLogSettings
        {
            public Settings(string keyPrefix = "p332-tests-") => LogsDatabaseKey = keyPrefix + Guid.NewGuid();
            public string LogsDatabaseKey { get; }
            public int LogsMaxBatchSize => 3;
            public TimeSpan LogsFlushInterval => TimeSpan.FromMilliseconds(20);
        }

        private static void DeleteStore(string key)
        {
            var path = PersistentLogBatching<LogEntry>.GetDatabasePath(key);
            foreach (var file in Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + "*"))
            {
                File.Delete(file);
            }
        }

        [Theory]
        [InlineData("p332-tests-")]
        [InlineData("???")] // its Base64 name holds a slash
        public async Task PostedLogs_AreStored_SentInBatches_AndKeptUntilConsumed(string keyPrefix)
        {
            var settings = new Settings(keyPrefix);
            var delivered = new ConcurrentQueue<string>();
            var batchSizes = new ConcurrentQueue<int>();
            var refusedOnce = 0;
            var batching = new PersistentLogBatching<LogEntry>();
            try
            {
                batching.Initialize(settings, args =>
                {
                    batchSizes.Enqueue(args.Batch.Count);
                    // The first batch is not consumed: it must come again.
                    if (Interlocked.Exchange(ref refusedOnce, 1) == 0)
                    {
                        return Task.CompletedTask;
                    }
                    foreach (var entry in args.Batch) delivered.Enqueue(entry.Message);
                    args.Consumed = args.Batch.Select(entry => entry.Id).ToList();
                    return Task.CompletedTask;
                });
                Assert.Throws<InvalidOperationException>(() => batching.Initialize(settings, _ => Task.CompletedTask));

                for (var i = 0; i < 7; i++)
                {
                    batching.PostMessage(new LogEntry { Message = "log " + i });
                }

                using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                await batching.FlushLogs(timeout.Token);

                var state = await batching.GetState();
                Assert.False(state.AnyPending());
                Assert.Equal(Enumerable.Range(0, 7).Select(i => "log " + i).OrderBy(s => s), delivered.OrderBy(s => s));
                Assert.All(batchSizes, size => Assert.InRange(size, 1, 3));
            }
            finally
            {
                await batching.DisposeAsync();
                DeleteStore(settings.LogsDatabaseKey);
            }
            Assert.Throws<ObjectDisposedException>(() => batching.PostMessage(new LogEntry()));
        }

        [Fact]
        public async Task UnsentLogs_SurviveARestart()
        {
            var settings = new Settings();
            try
            {
                var first = new PersistentLogBatching<LogEntry>();
                first.Initialize(settings, _ => Task.CompletedTask);
                first.PostMessage(new LogEntry { Message = "kept" });
                while ((await first.GetState()).LogsInTable == 0)
                {
                    await Task.Delay(20);
                }
                await first.DisposeAsync();

                var received = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                var second = new PersistentLogBatching<LogEntry>();
                second.Initialize(settings, args =>
                {
                    received.TrySetResult(args.Batch.First().Message);
                    args.Consumed = args.Batch.Select(entry => entry.Id).ToList();
                    return Task.CompletedTask;
                });
                Assert.Equal("kept", await received.Task.WaitAsync(TimeSpan.FromSeconds(10)));
                await second.DisposeAsync();
            }
            finally
            {
                DeleteStore(settings.LogsDatabaseKey);
            }
        }

        [Fact]
        public void PostBeforeInitialize_Throws()
        {
            Assert.Throws<InvalidOperationException>(() => new PersistentLogBatching<LogEntry>().PostMessage(new LogEntry()));
        }
    }
}
