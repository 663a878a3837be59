/*
 * Forwards ledger messages to RabbitMQ by splitting them into partitions, publishing each
 * partition on its own task, and collecting the ledger ids that the publisher reports as sent.
 * Tasks run in waves no larger than the configured channel limit, and each wave is awaited with a
 * timeout before the next one starts. Start and stop pass straight through to the shared
 * publisher, and stopping also disposes it.
 */
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.SubscriberForwarders.Core;
using UiPath.Platform.Ledger.SubscriberForwarders.Partitions;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.RabbitMQ;

internal sealed class RabbitMQForwarder : ILedgerForwarder
{
    private readonly int _maxChannels;
    private readonly string _componentId;
    private readonly IRabbitMQPublisher _publisher;

    public RabbitMQForwarder(string componentId, IRabbitMQPublisher publisher, IPartitionKeyStrategy partitionStrategy, IOptionsMonitor<RabbitMQOptions> rabbitMQOptions)
    {
        _componentId = componentId;
        _publisher = publisher;
        // Read once here, so later changes to the named options do not affect an existing
        // forwarder.
        _maxChannels = rabbitMQOptions.Get(_componentId).MaxChannelsPerConnection;
        PartitionKeyStrategy = partitionStrategy;
    }

    public IPartitionKeyStrategy PartitionKeyStrategy { get; }

    public async Task<List<long>> SendMessagesAsync(IEnumerable<LedgerMessage> ledgerMessages, CancellationToken cancellationToken = default)
    {
        // A concurrent bag is used because the tasks add ids in parallel; the returned order is
        // not tied to the input order.
        var sentLedgerIds = new ConcurrentBag<long>();
        var partitions = this.PartitionKeyStrategy.BuildPartitions(ledgerMessages, _componentId);
        // Tasks are created unstarted so the loop below controls how many publish at once; each
        // partition is passed as the message sequence, and its Key is passed as the routing key.
        var tasks = partitions.Select(partition => new Task(() =>
        {
            
            foreach (var ledgerId in _publisher.SendMessages(partition, partition.Key, cancellationToken))
            {
                sentLedgerIds.Add(ledgerId);
            }
            
        })).ToList();

        // Example: 120 partitions with a limit of 50 start waves of 50, 50 and 20; if a wave
        // exceeds the WhenAll timeout, a TimeoutException propagates and later waves never start.
        while(tasks.Any())
        {
            var toProcessCount = tasks.Count();
            if(toProcessCount > _maxChannels) 
            {
                toProcessCount = _maxChannels;
            }

            var tasksToprocess = tasks.Take(toProcessCount);

            foreach(var t in tasksToprocess)
            {
                t.Start();
            }

            await tasksToprocess.WhenAll();

            tasks = tasks.Skip(toProcessCount).ToList();
        }

        return sentLedgerIds.ToList();
    }

    public Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken)
    {
        _publisher.Start(cancellationToken);
        // Both methods report Success; failures from the publisher surface as exceptions instead.
        return Task.FromResult(LedgerTaskStatus.Success);
    }

    public Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken)
    {
        _publisher.Stop(cancellationToken);
        _publisher.Dispose();
        return Task.FromResult(LedgerTaskStatus.Success);
    }
}
