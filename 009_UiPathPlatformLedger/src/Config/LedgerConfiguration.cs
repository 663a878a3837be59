/*
 * Holds the ledger settings: a global switch, a schema name and optional lists of provider,
 * subscriber, publisher, pub/sub, subscriber-provider and cleaner settings, plus lookups that find
 * one entry by its ComponentId.
 */
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Platform.Ledger.Config
{
    public class LedgerConfiguration
    {
        public bool Enabled { get; set; }

        public string? Schema { get; set; }

        public List<LedgerProviderConfig>? Providers { get; set; }

        public List<LedgerSubscriberConfig>? Subscribers { get; set; }

        public List<LedgerPublisherConfig>? Publishers { get; set; }

        public List<LedgerPubSubConfig>? PubSubs { get; set; }

        public List<LedgerSubProvConfig>? SubProv { get; set; }

        public List<LedgerCleanerConfig>? Cleaners { get; set; }

        public LedgerCleanerConfig? GetCleaner(string cleanerId)
        {
           // Yields null when the list is null or nothing matches. With duplicate ids the first
           // entry in list order wins, and the ids are compared ordinally and case-sensitively.
           // The other three lookups work the same way.
           return Cleaners?.Where(x => x.ComponentId == cleanerId).FirstOrDefault();
        }

        public LedgerPublisherConfig? GetPublisher(string publisherId)
        {
            return Publishers?.Where(x => x.ComponentId == publisherId).FirstOrDefault();
        }

        public LedgerSubscriberConfig? GetSubscriber(string subscriberId)
        {
            return this.Subscribers?.Where(x => x.ComponentId == subscriberId).FirstOrDefault();
        }

        public LedgerProviderConfig? GetProvider(string providerId)
        {
            return Providers?.Where(x => x.ComponentId == providerId).FirstOrDefault();
        }
    }
}
