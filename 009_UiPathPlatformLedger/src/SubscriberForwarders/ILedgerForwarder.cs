using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.SubscriberForwarders.Partitions;

namespace UiPath.Platform.Ledger.SubscriberForwarders;

/// <summary>
/// This component coordinates the publishing of ledger messages to different target systems.
/// </summary>
public interface ILedgerForwarder : ILedgerExecutor
{
    /// <summary>
    /// A partition strategy that will be used to send messages, e.g. <see cref="RoundRobinStrategy"/>.
    /// </summary>
    IPartitionKeyStrategy PartitionKeyStrategy { get; }
    
    /// <summary>
    /// Sends a batch of messages to a target system, and returns the ledger ids of the messages that should be considered as successfully sent.
    /// </summary>
    Task<List<long>> SendMessagesAsync(
        IEnumerable<LedgerMessage> ledgerMessages,
        CancellationToken cancellationToken = default);
}
