/*
 * Helps start and feed ledger subscribers. One method copies a configuration object onto a
 * subscriber and then starts it. The other wraps a batch handler that reports which ledger ids it
 * handled, and completes only those messages.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Config.Interfaces;
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Platform.Ledger.Extensions
{
    public static class LedgerSubscriberExtensions
    {
        public static Task<LedgerTaskStatus> StartWithOptionsAsync<T>(this ILedgerSubscriber subcriber, T options, CancellationToken cancellationToken) where T : ILedgerSubscriberConfiguration, IComponentConfig
        {
            subcriber.Enabled = options.Enabled;
            subcriber.EnabledDeadLetterQueue = options.EnabledDeadLetterQueue;
            subcriber.ComponentId = options.ComponentId;
            subcriber.ConnectionString = options.ConnectionString;
            subcriber.EstablishNewConnection = options.EstablishNewConnection;
            subcriber.LedgerSubscriberDeliveryType = options.LedgerSubscriberDeliveryType;
            subcriber.LedgerSubscriberReliability = options.LedgerSubscriberReliability;
            // Context receives the whole options object serialized, so fields of T beyond the ones
            // copied above also reach the subscriber.
            subcriber.Context = LedgerSerializer.Serialize(options);
            return subcriber.StartAsync(cancellationToken);
        }

        /// <summary>
        /// Batch subscription whose handler returns the ledger ids it processed: those messages are
        /// completed (so acked on success), the others are left for a later delivery.
        /// </summary>
        public static void BatchSubscribe(this ILedgerSubscriber subscriber, IEnumerable<LedgerTopic> topics, Func<IEnumerable<LedgerMessage>, Task<IEnumerable<long>>> onMessagesReceived)
        {
            subscriber.BatchSubscribe(topics, async (messages, _) =>
            {
                // The returned ids go into a set, so each lookup is constant-time and duplicates
                // collapse; messages whose ids are not returned are left uncompleted. Example:
                // messages 3, 4 and 5 with a handler result of {5, 3, 3} complete 3 and 5 and
                // leave 4.
                var processedIds = new HashSet<long>(await onMessagesReceived(messages));
                foreach (var message in messages.Where(m => processedIds.Contains(m.Entity.LedgerId)))
                {
                    message.Complete();
                }
            });
        }
    }
}
