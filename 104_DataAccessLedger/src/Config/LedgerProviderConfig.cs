/*
 * Settings for one ledger provider component: the connection string, enabled flag, component id
 * and class type are settable, while LedgerComponentType and InstanceId are get-only.
 */
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config.Interfaces;

namespace DataAccess.Ledger.Config
{
    public class LedgerProviderConfig : IComponentConfig, ILedgerProviderConfiguration
    {
        public string ConnectionString { get; set; }

        public bool Enabled { get; set; }

        public string ComponentId { get; set; }

        public LedgerComponentType LedgerComponentType { get; }

        public LedgerComponentClassType LedgerComponentClassType { get; set; }

        public string InstanceId { get; }
    }
}
