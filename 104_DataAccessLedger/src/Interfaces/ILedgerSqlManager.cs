/*
 * SQL-side manager contract: LoadConfig supplies identity, connection, delivery order and topics,
 * InitializeAsync prepares the subscriber, GetLedgerMessageAsync fetches a batch, and one of two
 * ack methods confirms it.
 */
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DataAccess.Ledger.Interfaces
{
    public interface ILedgerSqlManager
    {
        Task<LedgerTaskStatus> InitializeAsync(CancellationToken cancellationToken = default);
        /// <summary>
        /// In-order acks take one ledger id; any-order acks take each id to confirm.
        /// </summary>
        Task AckMessagesInOrderAsync(long lastMessageProcessed, CancellationToken cancellationToken = default);
        Task AckAnyOrderMessagesAsync(IEnumerable<long> messagesToBeAcked, CancellationToken cancellationToken = default);
        Task<ICollection<LedgerMessage>> GetLedgerMessageAsync(CancellationToken cancellationToken = default);
        LedgerSubscriberSqlConfiguration SqlConfig { get; set; }

        void LoadConfig(string componentId, string context, string connectionString,
            LedgerSubscriberDeliveryType ledgerSubscriberDeliveryType, IEnumerable<LedgerTopic> topics);
    }
}
