/*
 * Creates units of work from optional options or a transaction option.
 */
namespace UiPath.Scheduler.Core.Transactions {
    public interface IUnitOfWorkFactory {
        IUnitOfWork Create(UnitOfWorkOptions options = null);

        IUnitOfWork Create(TransactionOption transactionOption);
    }

}
