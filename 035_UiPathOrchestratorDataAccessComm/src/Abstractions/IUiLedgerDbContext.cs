using System.Collections.Generic;
using UiPath.Platform.Ledger.Common;

namespace UiPath.Orchestrator.DataAccess.Common.Abstractions
{
    /// <summary>
    /// A context that publishes the state changes of rows written by bulk statements to the ledger.
    /// </summary>
    public interface IUiLedgerDbContext
    {
        bool IsLedgerEnabled();

        void PushToLedger<TEntity>(IEnumerable<TEntity> entities, LedgerState state);
    }
}
