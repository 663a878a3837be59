/*
 * Converts a System.Transactions isolation level to the System.Data level with the same name. The
 * conversion lets transaction options be applied to ADO.NET transactions.
 */
using System.Data;

namespace UiPath.Scheduler.Core.Transactions;

public static class IsolationLevelExtensions
{
    public static IsolationLevel ToSystemDataIsolationLevel(this System.Transactions.IsolationLevel isolationLevel)
    {
        // Any value without a case here, such as System.Transactions.IsolationLevel.Unspecified,
        // throws NotImplementedException.
        return isolationLevel switch
        {
            System.Transactions.IsolationLevel.ReadCommitted => IsolationLevel.ReadCommitted,
            System.Transactions.IsolationLevel.ReadUncommitted => IsolationLevel.ReadUncommitted,
            System.Transactions.IsolationLevel.RepeatableRead => IsolationLevel.RepeatableRead,
            System.Transactions.IsolationLevel.Serializable => IsolationLevel.Serializable,
            System.Transactions.IsolationLevel.Snapshot => IsolationLevel.Snapshot,
            System.Transactions.IsolationLevel.Chaos => IsolationLevel.Chaos,
            _ => throw new NotImplementedException()
        };
    }
}
