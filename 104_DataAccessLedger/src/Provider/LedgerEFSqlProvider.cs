/*
 * Writes ledger entities to a database through an injected context. SetDBContext must be called
 * before any add or commit while Enabled is true. While Enabled keeps its default of false, adds
 * do nothing and CommitAsync returns 0 without touching the context.
 */
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config;
using DataAccess.Ledger.Config.Interfaces;
using DataAccess.Ledger.Interfaces;
using DataAccess.Ledger.Model;
using DataAccess.Ledger.Subscribers;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DataAccess.Ledger.Provider
{
    public class LedgerEFSqlProvider : ILedgerProvider, ILedgerProviderConfiguration
    {
        ILedgerDBContext _context;
        public LedgerComponentType LedgerComponentType { get; set; }
        public string ComponentId { get; set; }
        public string InstanceId { get; }
        public string ConnectionString { get; set; }

        public bool Enabled { get; set; } = false;
        public LedgerComponentClassType LedgerComponentClassType { get; set; }

        public void SetDBContext(ILedgerDBContext c)
        {
            _context = c; 
        }
        /// <summary>
        /// Stages the entity without saving. CommitAsync is the only method here that calls save.
        /// </summary>
        public void AddEntityToLedger(UiLedger entity)
        {
            if (Enabled)
            {
                _context.LedgerEntities.Add(entity);
            }
        }

        public void AddEntitiesToLedger(IEnumerable<UiLedger> entities)
        {
            if (Enabled)
            {
                _context.LedgerEntities.AddRange(entities);
            }
        }

        /// <summary>
        /// Start and stop do no work and always report Success.
        /// </summary>
        public Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(LedgerTaskStatus.Success);
        }
        public Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken = default)
        {
            return Task.FromResult(LedgerTaskStatus.Success);
        }

        /// <summary>
        /// Stages the entity and saves at once, returning the value from SaveChangesAsync. The
        /// context must be a LedgerDBContext for the cast to succeed; otherwise an
        /// InvalidCastException is thrown.
        /// </summary>
        public async Task<int> CommitAsync(UiLedger entity)
        {
            if (Enabled)
            {
                this.AddEntityToLedger(entity);
                return await ((LedgerDBContext)this._context).SaveChangesAsync();
            }
            return 0;
        }
    }
}
