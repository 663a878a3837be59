/*
 * Lists the roles a ledger component can take, including combined roles.
 */
using System.Runtime.Serialization.Json;

namespace UiPath.Platform.Ledger.Common
{
    public enum LedgerComponentType
    {
        Subscriber,
        Publisher,
        Provider,
        PubSub,
        SubProv,
        Executor
    }
}
