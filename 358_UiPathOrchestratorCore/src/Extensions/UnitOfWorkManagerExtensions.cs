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
    }
}
