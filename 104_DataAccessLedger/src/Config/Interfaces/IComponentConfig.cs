/*
 * Settings every component shares; LedgerComponentType and InstanceId are read-only here, and the
 * rest are settable.
 */
using DataAccess.Ledger.Common;

namespace DataAccess.Ledger.Config.Interfaces
{
    public interface IComponentConfig
    {
        bool Enabled { get; set; }
        string ComponentId { get; set; }
        LedgerComponentType LedgerComponentType { get; }
        LedgerComponentClassType LedgerComponentClassType { get; set; }
        string InstanceId { get; }
    }
}
