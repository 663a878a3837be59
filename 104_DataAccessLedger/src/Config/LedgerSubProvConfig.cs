/*
 * Settings for a combined component that pairs a subscriber config with a provider config. Its
 * component type is fixed to LedgerSubProv.
 */
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config.Interfaces;
using System;

namespace DataAccess.Ledger.Config
{
    public class LedgerSubProvConfig : IComponentConfig
    {
        public LedgerSubscriberConfig Subscriber { get; set; }
        public LedgerProviderConfig Provider { get; set; }
        public bool Enabled { get; set; }
        public string ComponentId { get; set; }
        public LedgerComponentType LedgerComponentType => LedgerComponentType.LedgerSubProv;

        public LedgerComponentClassType LedgerComponentClassType { get; set; }

        /// <summary>
        /// This is computed on every read, so each access returns a new GUID-based id.
        /// </summary>
        public string InstanceId => $"Ledger-SubProvConfig-{Guid.NewGuid().ToString()}";
    }
}
