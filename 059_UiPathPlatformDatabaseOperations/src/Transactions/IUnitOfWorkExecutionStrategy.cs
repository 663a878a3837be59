using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Platform.DatabaseOperations.Core.Transactions
{
    public interface IUnitOfWorkExecutionStrategy
    {
        IUnitOfWorkProvider UnitOfWorkProvider { get; }
        /// <summary>
        /// Runs the delegate in a unit of work; with autoComplete off, the delegate must complete
        /// it. Without requiresNew, a unit of work that is already current is joined instead.
        /// </summary>
        Task<T> ExecuteWithUowAsync<T>(
            Func<IUnitOfWork, Task<T>> func, 
            IUnitOfWorkOptions? options = default,
            bool autoComplete = true,
            CancellationToken ct = default,
            bool requiresNew = false);
        
        Task ExecuteWithUowAsync(
            Func<IUnitOfWork, Task> func, 
            IUnitOfWorkOptions? options = default,
            bool autoComplete = true,
            CancellationToken ct = default,
            bool requiresNew = false);
    }
}
