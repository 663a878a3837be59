using UiPath.Platform.Ledger.Common;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Partitions;

/// <summary>
/// A strategy for assigning ledger messages to partitions, which will be pinned to a worker downstream,
/// which can be fine-tuned to include filtering rules per message, assigning multiple messages per partition, etc.
/// </summary>
public interface IPartitionKeyStrategy
{
    /// <summary>
    /// Builds partitions based on some criterion, mapping each partition key to a grouping of ledger messages.
    /// An example strategy would be round robin, where messages are repeatedly assigned to a known static set of partitions.
    /// </summary>
    ILookup<string, LedgerMessage> BuildPartitions(IEnumerable<LedgerMessage> messages, string componentId);
}
