/*
 * Plain configuration holders: LedgerConfiguration holds an on/off flag, a schema string and lists
 * of provider, subscriber, publisher and pub-sub component settings, while
 * LedgerManagerRedisConfiguration holds a Redis connection string, component and instance ids, a
 * connection flag and an entity-to-topic map.
 */
using System.Collections.Generic;
using DataAccess.Ledger.Common;

namespace DataAccess.Ledger.Config
{
    public class LedgerConfiguration
    {
        public bool Enabled { get; set; }

        /// <summary>
        /// schema for the library configuration
        /// </summary>
        public string Schema { get; set; }

        public List<LedgerProviderConfig> Providers { get; set; }

        public List<LedgerSubscriberConfig> Subscribers { get; set; }

        public List<LedgerPublisherConfig> Publishers { get; set; }

        public List<LedgerPubSubConfig> PubSubs { get; set; }

        public List<LedgerSubProvConfig> SubProv { get; set; }


    }

    public class LedgerManagerRedisConfiguration
    {
        public const string DefaultTopicNameDefinition = "LedgerDefault";

        /// <summary>
        /// The constructor seeds DefaultTopicName so channel lookup still has a fallback when
        /// EntityToTopic is null or lacks an entity.
        /// </summary>
        public LedgerManagerRedisConfiguration()
        {
            DefaultTopicName = DefaultTopicNameDefinition;
        }

        public string DefaultTopicName { get; set; }
        public string ComponentId { get; set; }

        public string InstanceId { get; set; }

        public string ConnectionString { get; set; }

        public bool EstablishNewConnection { get; set; }

        public IDictionary<string, LedgerTopic> EntityToTopic { get; set; }
    }
}
