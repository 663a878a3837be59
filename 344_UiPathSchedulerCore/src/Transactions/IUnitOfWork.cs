using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.Transactions
{
    /// <summary>
    /// Groups database work; an inner unit of work points to its outer one.
    /// </summary>
    public interface IUnitOfWork : IDisposable
    {
        IUnitOfWorkOptions Options { get; }
        IUnitOfWork? OuterUow { get; }
        bool IsCompleted { get; }
        
        /// <summary>
        /// Returns the connection data for this connection string.
        /// </summary>
        Task<DbConnectionData> GetDbConnectionDataAsync(
            string connectionString,
            CancellationToken ct = default);

        DbConnectionData GetDbConnectionData(string connectionString);
        
        Task UseConnectionDataAsync(DbConnectionData connectionData, 
            string connectionString, 
            CancellationToken ct = default);
        
        void UseConnectionData(DbConnectionData connectionData, 
            string connectionString);
        
        /// <summary>
        /// Completes the work, which runs the handlers added below.
        /// </summary>
        Task CompleteAsync(CancellationToken ct = default);

        /// <summary>
        /// Another name of CompleteAsync.
        /// </summary>
        Task CommitAsync(CancellationToken ct = default) => CompleteAsync(ct);

        void AddOnCompletedHandler(Action onCompleted);
        void AddOnCompletedAsyncHandler(Func<Task> onCompleted);
    }
}
