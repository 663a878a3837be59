using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.Transactions
{
    public interface IUnitOfWorkExecutionStrategy
    {
        IUnitOfWorkProvider UnitOfWorkProvider { get; }
        /// <summary>
        /// Runs the delegate in a unit of work; with autoComplete off, the delegate must complete
        /// it.
        /// </summary>
        Task<T> ExecuteWithUowAsync<T>(
            Func<IUnitOfWork, Task<T>> func, 
            IUnitOfWorkOptions? options = default,
            bool autoComplete = true,
            CancellationToken ct = default);
        
        Task ExecuteWithUowAsync(
            Func<IUnitOfWork, Task> func, 
            IUnitOfWorkOptions? options = default,
            bool autoComplete = true,
            CancellationToken ct = default);
    }
}
