/*
 * Settings for a ledger publisher, exposed both as a generic component config with its type fixed
 * to LedgerPublisher and as a publisher configuration interface.
 */
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config.Interfaces;
using System;

namespace DataAccess.Ledger.Config
{
    public class LedgerPublisherConfig : IComponentConfig, ILedgerPublisherConfiguration
    {
        public bool Enabled { get; set; }
        public string ComponentId { get; set; }

        public LedgerComponentType LedgerComponentType => LedgerComponentType.LedgerPublisher;

        public LedgerComponentClassType LedgerComponentClassType { get; set; }

        /// <summary>
        /// This is not stored: each read builds a fresh GUID-based string.
        /// </summary>
        public string InstanceId => $"Ledger-PublisherConfig-{Guid.NewGuid().ToString()}";
        public string ConnectionString { get; set; }
        public bool EstablishNewConnection { get; set; }
        public LedgerPublisherReliability LedgerPublisherReliability { get; set; }
    }
}
