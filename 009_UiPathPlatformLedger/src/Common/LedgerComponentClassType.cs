/*
 * Enumerates ledger component class kinds; the Redis publisher's LedgerComponentClassType property
 * holds one of these values.
 */
namespace UiPath.Platform.Ledger.Common
{
    public enum LedgerComponentClassType
    {
        LedgerCompositePubSub,
        LedgerCompositeSubProv,
        LedgerSubscriberSql,
        LedgerSubscriberRedis,
        LedgerRedisPublisher,
        LedgerEFSqlProvider,
        LedgerProvider
    }
}
