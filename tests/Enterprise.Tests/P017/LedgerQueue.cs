using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Model;
using UiPath.Platform.Ledger.SubscriberForwarders;
using UiPath.Platform.Ledger.SubscriberForwarders.Partitions;
using Xunit;

namespace Enterprise.Tests.P017
{
    /// <summary>
    /// The SQL ledger of one subscriber kept in memory (the real managers need SQL Server): it hands out its
    /// rows once and records the acked ledger ids. Also the host's topic factory and a partition strategy by tenant.
    /// </summary>
    public sealed class LedgerQueue : ILedgerSqlManager, ILedgerTopicFactory, IPartitionKeyStrategy
    {
        private List<LedgerMessage> _pending;
        private int _reads;
        private readonly TaskCompletionSource<bool> _handled = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public LedgerQueue(params UiLedger[] rows) => _pending = rows.Select(r => new LedgerMessage { Entity = r }).ToList();

        public List<long> Acked { get; } = new List<long>();
        public string ComponentId { get; private set; }
        public LedgerSubscriberSqlConfiguration SqlConfig { get; set; }

        public static UiLedger Row(long id, string tenant, string data) =>
            new UiLedger { LedgerId = id, EntityId = "E" + id, EventName = "job.created", TenantKey = Guid.Parse(tenant.PadLeft(32, '0')), CustomData = data, CreationTime = new DateTime(2026, 1, 1) };

        /// <summary>Registers what the host of a SQL subscriber forwarder registers, with this queue as ledger.</summary>
        public IServiceCollection Services(string componentId)
        {
            var services = new ServiceCollection().AddLogging();
            services.AddSingleton<ILedgerSqlManager>(this);
            services.AddSingleton<ILedgerTopicFactory>(this);
            services.AddSingleton<IPartitionKeyStrategy>(this);
            services.AddSingleton(Options.Create(new LedgerSubscriberSqlConfiguration
            {
                ComponentId = componentId,
                Enabled = true,
                ConnectionString = "Server=sql.local;Database=Ledger",
                LedgerSubscriberDeliveryType = LedgerSubscriberDeliveryType.BatchAnyOrder,
                LedgerSubscriberReliability = LedgerSubscriberReliability.AckOnSuccess,
                PollInterval = TimeSpan.FromMilliseconds(20),
            }));
            return services;
        }

        /// <summary>Starts the forwarder, waits until it has handled the rows, stops it and returns the acked ids.</summary>
        public async Task<List<long>> ForwardAsync(ILedgerSubscriberForwarder forwarder)
        {
            Assert.Equal(LedgerTaskStatus.Success, await forwarder.StartAsync(CancellationToken.None));
            await _handled.Task.WaitAsync(TimeSpan.FromSeconds(10));
            await forwarder.StopAsync(CancellationToken.None);
            lock (Acked)
                return Acked.OrderBy(id => id).ToList();
        }

        public IEnumerable<LedgerTopic> Create(string componentId) => new[] { new LedgerTopic { TopicName = componentId + ".events" } };

        public ILookup<string, LedgerMessage> BuildPartitions(IEnumerable<LedgerMessage> messages, string componentId) =>
            messages.ToLookup(m => m.Entity.TenantKey.ToString());

        public void LoadConfig(string componentId, string connectionString, LedgerSubscriberDeliveryType ledgerSubscriberDeliveryType, LedgerSubscriberSqlConfiguration configuration, IEnumerable<LedgerTopic> topics)
        {
            ComponentId = componentId;
            SqlConfig = configuration;
        }

        public Task<LedgerTaskStatus> InitializeAsync(CancellationToken cancellationToken = default) => Task.FromResult(LedgerTaskStatus.Success);

        public Task<ICollection<LedgerMessage>> GetLedgerMessageAsync(CancellationToken cancellationToken = default)
        {
            var batch = Interlocked.Exchange(ref _pending, new List<LedgerMessage>());
            if (Interlocked.Increment(ref _reads) > 1 && batch.Count == 0)
                _handled.TrySetResult(true);
            return Task.FromResult<ICollection<LedgerMessage>>(batch);
        }

        public Task AckAnyOrderMessagesAsync(IEnumerable<long> messagesToBeAcked, CancellationToken cancellationToken = default)
        {
            lock (Acked)
                Acked.AddRange(messagesToBeAcked);
            return Task.CompletedTask;
        }

        public Task AckMessagesInOrderAsync(long lastMessageProcessed, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<bool> AckDeferredMessagesInOrderAsync(string deferralId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<bool> AddToDeferredQueueAsync(long ledgerId, string deferralId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<bool> AddToDeadLetterQueueAsync(long ledgerId, string partitionId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<HashSet<string>> GetDeadLetterQueuePartitionsAsync(CancellationToken cancellationToken = default) => Task.FromResult(new HashSet<string>());
        public Task<ICollection<LedgerMessage>> GetLedgerDeferredMessageAsync(string deferralId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<int> MoveFailedMessagesToDLQAsync(CancellationToken cancellationToken = default) => Task.FromResult(0);
        public Task<bool> TryExtendLeaseAsync(long ledgerId, CancellationToken cancellationToken = default) => Task.FromResult(true);
    }
}
