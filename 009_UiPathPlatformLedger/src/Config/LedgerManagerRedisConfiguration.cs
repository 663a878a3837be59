using System.Collections.Generic;
using UiPath.Platform.Ledger.Common;

namespace UiPath.Platform.Ledger.Config
{
    /// <summary>
    /// Redis settings. DefaultTopicName starts as "LedgerDefault" and stays that way unless it is
    /// changed.
    /// </summary>
    public class LedgerManagerRedisConfiguration
    {
        public const string DefaultTopicNameDefinition = "LedgerDefault";
        public LedgerManagerRedisConfiguration()
        {
            DefaultTopicName = DefaultTopicNameDefinition;
        }

        public string? DefaultTopicName { get; set; }
        public string? ComponentId { get; set; }
        public string? InstanceId { get; set; }
        public string? ConnectionString { get; set; }

        /// <summary>
        /// If True - will spawn a new connection of the same type using the same connection string
        /// (using ConnectionFactory)
        /// Otherwise will use the existing connection (the one that comes from dependency injection).
        /// 
        /// </summary>
        public bool EstablishNewConnection { get; set; }


        /// <summary>
        /// Optional - dictionary of entities that are mapped to specific topics
        /// Topics can be default
        /// </summary>        
        public IDictionary<string, LedgerTopic>? EntityToTopic { get; set; }

    }
}
