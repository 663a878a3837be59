/*
 * Composite component holding a settable publisher and subscriber.
 */
using DataAccess.Ledger.Config.Interfaces;

namespace DataAccess.Ledger.Interfaces
{
    public interface ILedgerPubSub : ILedgerComponent, ILedgerExecutor, IComponentConfig
    {
        ILedgerPublisher Publisher { get; set; }
        ILedgerSubscriber Subscriber { get; set; }
    }
}
