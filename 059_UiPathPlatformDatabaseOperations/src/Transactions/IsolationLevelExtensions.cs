/*
 * Converts a System.Transactions isolation level to its System.Data counterpart. Only
 * ReadCommitted, ReadUncommitted and RepeatableRead map; any other level throws
 * NotImplementedException.
 */
using System.Data;

namespace UiPath.Platform.DatabaseOperations.Core.Transactions;

public static class IsolationLevelExtensions
{
    public static IsolationLevel ToSystemDataIsolationLevel(this System.Transactions.IsolationLevel isolationLevel)
    {
        return isolationLevel switch
        {
            System.Transactions.IsolationLevel.ReadCommitted => IsolationLevel.ReadCommitted,
            System.Transactions.IsolationLevel.ReadUncommitted => IsolationLevel.ReadUncommitted,
            System.Transactions.IsolationLevel.RepeatableRead => IsolationLevel.RepeatableRead,
            _ => throw new NotImplementedException()
        };
    }
}
