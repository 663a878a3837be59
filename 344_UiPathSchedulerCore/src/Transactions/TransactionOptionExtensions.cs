/*
 * Interprets the unit-of-work TransactionOption enum. It can report whether an option opens a
 * transaction and map it to a TransactionScopeOption. It also decides whether a nested unit of
 * work may reuse connection data from an ambient or outer unit of work.
 */
using System.Transactions;
using TransactionOption = UiPath.Scheduler.Core.Transactions.TransactionOption;

namespace UiPath.Scheduler.Core.Transactions;

public static class TransactionOptionExtensions
{
    public static bool IsTransactional(this TransactionOption option)
    {
        // Only Required and RequiresNew count as transactional; None and Suppress do not.
        return option is TransactionOption.Required or TransactionOption.RequiresNew;
    }

    public static TransactionScopeOption? ToTransactionScopeOption(this TransactionOption option)
    {
        return option switch
        {
            TransactionOption.None => null,
            TransactionOption.Required => TransactionScopeOption.Required,
            TransactionOption.RequiresNew => TransactionScopeOption.RequiresNew,
            TransactionOption.Suppress => TransactionScopeOption.Suppress,
            _ => throw new NotImplementedException()
        };
    }

    public static bool CanReuseAmbientConnectionData(this TransactionOption option, TransactionOption ambientOption)
    {
        // The ambientOption argument is the transaction option in effect outside this unit of
        // work. For example, Required inside RequiresNew can reuse, but Required inside Suppress
        // cannot, and RequiresNew never reuses.
        return option switch
        {
            TransactionOption.None => true,
            TransactionOption.Required => ambientOption == TransactionOption.Required ||
                                          ambientOption == TransactionOption.RequiresNew,
            TransactionOption.RequiresNew => false,
            TransactionOption.Suppress => ambientOption == TransactionOption.None ||
                                          ambientOption == TransactionOption.Suppress,
            _ => throw new NotImplementedException()
        };
    }

    public static bool CanReuseOuterScopeConnectionData(this TransactionOption option,
        DbConnectionData outerConnectionData)
    {
        // RequiresNew and Suppress may reuse outer connection data only when it carries no
        // transaction; a null outer connection throws for these two options.
        return option switch
        {
            TransactionOption.None => true,
            TransactionOption.Required => true,
            TransactionOption.RequiresNew => outerConnectionData.Transaction == null,
            TransactionOption.Suppress => outerConnectionData.Transaction == null,
            _ => throw new NotImplementedException()
        };
    }
}
