/*
 * SQL-side operations behind a subscriber. It must be initialized and loaded with configuration
 * and topics, then reads batches of messages or the deferred ones for a given deferralId. Messages
 * are acked either up to a last processed ledger id or as an explicit id set. Failed messages move
 * to a dead-letter queue keyed by partition, and leases on ledger rows can be extended.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config;

namespace UiPath.Platform.Ledger.Interfaces
{
    public interface ILedgerSqlManager
    {
        Task<LedgerTaskStatus> InitializeAsync(CancellationToken cancellationToken = default);

        Task AckMessagesInOrderAsync(long lastMessageProcessed, CancellationToken cancellationToken = default);

        Task<bool> AckDeferredMessagesInOrderAsync(string deferralId, CancellationToken cancellationToken = default);

        Task<bool> AddToDeferredQueueAsync(long ledgerId, string deferralId, CancellationToken cancellationToken = default);

        Task<bool> AddToDeadLetterQueueAsync(long ledgerId, string partitionId, CancellationToken cancellationToken = default);

        Task<HashSet<string>> GetDeadLetterQueuePartitionsAsync(CancellationToken cancellationToken = default);

        Task AckAnyOrderMessagesAsync(IEnumerable<long> messagesToBeAcked, CancellationToken cancellationToken = default);

        Task<ICollection<LedgerMessage>> GetLedgerMessageAsync(CancellationToken cancellationToken = default);

        Task<ICollection<LedgerMessage>> GetLedgerDeferredMessageAsync(string deferralId, CancellationToken cancellationToken = default);

        Task<int> MoveFailedMessagesToDLQAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a bool, so the caller can tell whether the lease on the given ledger row was
        /// extended.
        /// </summary>
        Task<bool> TryExtendLeaseAsync(long ledgerId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes the component id, connection string, delivery type, SQL configuration and topic
        /// list in one call. The configuration it receives is exposed again through SqlConfig.
        /// </summary>
        void LoadConfig(string componentId, string connectionString, LedgerSubscriberDeliveryType ledgerSubscriberDeliveryType, LedgerSubscriberSqlConfiguration configuration, IEnumerable<LedgerTopic> topics);
        LedgerSubscriberSqlConfiguration SqlConfig { get; set; }
    }
}
