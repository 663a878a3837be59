using System;
using System.Threading.Tasks;
using Abp.Domain.Uow;

namespace UiPath.Orchestrator.Core.Extensions
{
    public static class UnitOfWorkManagerExtensions
    {
        /// <summary>
        /// Defers the action until the current unit of work completes (it never runs if the unit
        /// fails), or runs it at once when no unit of work is open.
        /// </summary>
        public static void RunOnUowCompleted(this IUnitOfWorkManager unitOfWorkManager, Action action)
        {
            var current = unitOfWorkManager.Current;

            if (current == null)
            {
                action();
                return;
            }

            current.Completed += (sender, args) => action();
        }

        /// <summary>
        /// Switches the tenant filters off on the unit of work until the returned object is
        /// disposed, so its queries see every tenant's rows.
        /// </summary>
        public static IDisposable DisableTenantFilters(this IActiveUnitOfWork unitOfWork)
            => unitOfWork.DisableFilter(AbpDataFilters.MayHaveTenant, AbpDataFilters.MustHaveTenant);

        /// <summary>
        /// Runs the action in a new unit of work, which completes when the action ends without
        /// an exception.
        /// </summary>
        public static async Task WithUnitOfWorkAsync(this IUnitOfWorkManager unitOfWorkManager, Func<IActiveUnitOfWork, Task> action)
        {
            using var unitOfWork = unitOfWorkManager.Begin();
            await action(unitOfWorkManager.Current);
            await unitOfWork.CompleteAsync();
        }

        /// <summary>
        /// Runs the function in a unit of work of its own (a new one, even inside another, when
        /// asked) and hands back its result once the unit completes.
        /// </summary>
        public static Task<T> WithUnitOfWorkAsync<T>(this IUnitOfWorkManager unitOfWorkManager, Func<Task<T>> func, bool requiresNew)
            => unitOfWorkManager.WithUnitOfWorkAsync(func, new UnitOfWorkOptions
            {
                Scope = requiresNew ? System.Transactions.TransactionScopeOption.RequiresNew : System.Transactions.TransactionScopeOption.Required,
            });

        /// <summary>
        /// Runs a read in a unit of work that writes nothing back (not transactional).
        /// </summary>
        public static Task<T> ExecuteInReadScope<T>(this IUnitOfWorkManager unitOfWorkManager, Func<Task<T>> func)
            => unitOfWorkManager.WithUnitOfWorkAsync(func, new UnitOfWorkOptions { IsTransactional = false });
    }

    public static class UnitOfWorkManagerTransactionExtensions
    {
        /// <summary>
        /// Runs the function in a unit of work whose transaction flows across awaits (so that it
        /// may become a distributed one) when asked, and hands back its result.
        /// </summary>
        public static Task<T> WithUnitOfWorkAsync<T>(this IUnitOfWorkManager unitOfWorkManager, Func<Task<T>> func, bool enableDistributedTransaction)
            => unitOfWorkManager.WithUnitOfWorkAsync(func, new UnitOfWorkOptions
            {
                AsyncFlowOption = enableDistributedTransaction ? System.Transactions.TransactionScopeAsyncFlowOption.Enabled : null,
            });
    }
}
