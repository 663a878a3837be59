using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.DataAccess;

namespace UiPath.Scheduler.Core.Transactions
{
    /// <summary>
    /// Decides how connections of one unit of work take part in a transaction.
    /// </summary>
    public interface ITransactionStrategy : IDisposable
    {
        bool UseAmbientTransactions { get; }
        /// <summary>
        /// Receives the options of the unit of work that owns this strategy.
        /// </summary>
        void Initialize(IUnitOfWorkOptions options);
        Task SetupConnectionAsync(DbConnectionData connectionData, CancellationToken ct = default);
        void SetupConnection(DbConnectionData connectionData);
        /// <summary>
        /// Reports whether a connection has already been set up.
        /// </summary>
        bool IsConnectionDataConfigured(DbConnectionData connectionData);
        /// <summary>
        /// Commits across every connection the unit of work used.
        /// </summary>
        void Commit(IEnumerable<DbConnectionData> allConnections);
    }
}
