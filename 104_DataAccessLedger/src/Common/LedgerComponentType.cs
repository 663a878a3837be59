/*
 * Five component roles; LedgerSubscriber is the zero, default value.
 */
namespace DataAccess.Ledger.Common
{
    public enum LedgerComponentType
    {
        LedgerSubscriber,
        LedgerPublisher,
        LedgerProvider,
        LedgerPubSub,
        LedgerSubProv
    }
}
