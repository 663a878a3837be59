/*
 * Shared, settable option instances; changing one affects every caller, so derive variants with
 * Configure instead.
 */
namespace UiPath.Platform.DatabaseOperations.Core.Transactions;

public static class UnitOfWorkOptionsValues
{
    public static UnitOfWorkOptions None { get; } = new()
    {
        TransactionOption = TransactionOption.None
    };

    public static UnitOfWorkOptions Required { get; } = new()
    {
        TransactionOption = TransactionOption.Required
    };
}
