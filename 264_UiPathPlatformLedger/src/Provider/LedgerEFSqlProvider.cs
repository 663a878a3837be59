/*
 * Buffers UiLedger records in an Entity Framework context and writes them out on commit.
 * SetDBContext must be called before any add or commit, because the context field starts null.
 * While the component is disabled, adds are silently skipped, whereas CommitAsync throws.
 */
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config.Interfaces;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Model;
using System.Collections.Generic;
using System.Data.Entity;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Platform.Ledger.Provider
{
    public class LedgerEFSqlProvider : ILedgerProvider
    {
        #region ILedgerComponent
        public string ComponentId { get; set; }
        #endregion

        #region ILedgerExecutor
        public string InstanceId { get; }
        public bool Enabled { get; set; }
        #endregion

        #region Private Vars

        private ILedgerDBContext _context;
        #endregion

        #region ILedgerProviderConfiguration
        public string ConnectionString { get; set; }

        #endregion

        public void SetDBContext(ILedgerDBContext c)
        {
            _context = c;
        }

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
        /// Start and stop do no work and report success at once.
        /// </summary>
        public Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken = default)
        {
            return Task.FromResult(LedgerTaskStatus.Success);
        }

        public Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken = default)
        {
            return Task.FromResult(LedgerTaskStatus.Success);
        }

        public async Task<int> CommitAsync(UiLedger entity)
        {
            if (!Enabled)
            {
                throw new LedgerInvalidOperation("Attempting to commit messages while component id = {0} is disabled", LedgerInvalidOperationCode.Disabled, ComponentId);
            }

            // The entity joins whatever was already added to the context, so SaveChangesAsync
            // writes all pending changes. The returned count therefore covers every affected row,
            // not just this entity. The context must be a DbContext at runtime for the cast to
            // yield an object.
            AddEntityToLedger(entity);
            return await (_context as DbContext).SaveChangesAsync();
        }
    }
}
