/*
 * Helper rules that both transaction strategies and UnitOfWork use to read a TransactionOption.
 * They say whether the option needs a transaction, which scope option to use, and whether
 * connection data from an enclosing unit can be shared.
 */
using System.Transactions;

namespace UiPath.Platform.DatabaseOperations.Core.Transactions;

public static class TransactionOptionExtensions
{
    public static bool IsTransactional(this TransactionOption option)
    {
        return option is TransactionOption.Required or TransactionOption.RequiresNew;
    }

    /// <summary>
    /// None and DisabledForeignKeys return null, so TransactionScopeStrategy creates no scope for
    /// them.
    /// </summary>
    public static TransactionScopeOption? ToTransactionScopeOption(this TransactionOption option)
    {
        return option switch
        {
            TransactionOption.None or TransactionOption.DisabledForeignKeys => null,
            TransactionOption.Required => TransactionScopeOption.Required,
            TransactionOption.RequiresNew => TransactionScopeOption.RequiresNew,
            TransactionOption.Suppress => TransactionScopeOption.Suppress,
            _ => throw new NotImplementedException()
        };
    }

    /// <summary>
    /// For example, Required can join an ambient RequiresNew or Required transaction, while
    /// Suppress can share only where the ambient unit has no transaction.
    /// </summary>
    public static bool CanReuseAmbientConnectionData(this TransactionOption option, TransactionOption ambientOption)
    {
        return option switch
        {
            TransactionOption.None or TransactionOption.DisabledForeignKeys => true,
            TransactionOption.Required => ambientOption is TransactionOption.Required or TransactionOption.RequiresNew,
            TransactionOption.RequiresNew => false,
            TransactionOption.Suppress => ambientOption is TransactionOption.None or TransactionOption.DisabledForeignKeys or TransactionOption.Suppress,
            _ => throw new NotImplementedException()
        };
    }

    /// <summary>
    /// RequiresNew and Suppress may share outer connection data only when it carries no
    /// transaction; otherwise they would run inside the outer transaction.
    /// </summary>
    public static bool CanReuseOuterScopeConnectionData(this TransactionOption option, DbConnectionData outerConnectionData)
    {
        return option switch
        {
            TransactionOption.None or TransactionOption.DisabledForeignKeys => true,
            TransactionOption.Required => true,
            TransactionOption.RequiresNew => outerConnectionData.Transaction == null,
            TransactionOption.Suppress => outerConnectionData.Transaction == null,
            _ => throw new NotImplementedException()
        };
    }
}
