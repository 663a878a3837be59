using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.EntityFrameworkCore.Transactions;

/// <summary>
/// EF unit-of-work configuration
/// </summary>
public class EFUnitOfWorkConfig
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="transactionAttachOnDbContextEnabled"></param>
    public EFUnitOfWorkConfig(bool transactionAttachOnDbContextEnabled = false)
    {
        // Defaults to false, so contexts from an outer unit of work are not attached to a new
        // transaction unless enabled.
        TransactionAttachOnDbContextEnabled = transactionAttachOnDbContextEnabled;
    }

    /// <summary>
    /// Indicates whether the unit-of-work implementation should attach the transaction
    /// to the next dbcontext instance when the uow's <see cref="UnitOfWorkOptions.TransactionOption"/> is set to <see cref="TransactionOption.RequiresNew"/>
    /// </summary>
    public bool TransactionAttachOnDbContextEnabled { get; }
}
