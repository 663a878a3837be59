/*
 * Composite component holding a settable provider and subscriber.
 */
using DataAccess.Ledger.Config.Interfaces;

namespace DataAccess.Ledger.Interfaces
{
    public interface ILedgerSubProv : ILedgerComponent, ILedgerExecutor, IComponentConfig
    {
        ILedgerProvider Provider { get; set; }
        ILedgerSubscriber Subscriber { get; set; }
    }
}
