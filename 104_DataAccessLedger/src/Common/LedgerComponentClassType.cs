/*
 * Lists six component class kinds; the zero and default value is LedgerCompositePubSub.
 */
using DataAccess.Ledger.Config.Interfaces;
using DataAccess.Ledger.Interfaces;

namespace DataAccess.Ledger.Common
{
    public enum LedgerComponentClassType
    {
        LedgerCompositePubSub,
        LedgerCompositeSubProv,
        LedgerSubscriberSql,
        LedgerSubscriberRedis,
        LedgerRedisPublisher,
        LedgerEFSqlProvider
    }
}
