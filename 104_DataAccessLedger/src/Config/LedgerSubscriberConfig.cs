/*
 * Settings for a ledger subscriber, exposed both as a generic component config with its type fixed
 * to LedgerSubscriber and as a subscriber configuration interface. It carries connection, delivery
 * and reliability choices plus a free-form context string.
 */
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config.Interfaces;
using System;

namespace DataAccess.Ledger.Config
{
    public class LedgerSubscriberConfig : IComponentConfig, ILedgerSubscriberConfiguration
    {
        public bool Enabled { get; set; }
        public string ComponentId { get; set; }
        public LedgerComponentType LedgerComponentType => LedgerComponentType.LedgerSubscriber;

        public LedgerComponentClassType LedgerComponentClassType { get; set; }

        /// <summary>
        /// Each read yields a new GUID-based string.
        /// </summary>
        public string InstanceId => $"Ledger-SubscriberConfig-{Guid.NewGuid().ToString()}";
        public string ConnectionString { get; set; }
        public bool EstablishNewConnection { get; set; }
        public LedgerSubscriberDeliveryType LedgerSubscriberDeliveryType { get; set; }
        public LedgerSubscriberReliability LedgerSubscriberReliability { get; set; }
        public string Context { get; set; }
    }
}
