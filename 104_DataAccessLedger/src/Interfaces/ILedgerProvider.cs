/*
 * Provider component with configuration and start/stop; it adds one or many UiLedger entities and
 * commits one asynchronously, returning an int.
 */
using DataAccess.Ledger.Config.Interfaces;
using DataAccess.Ledger.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DataAccess.Ledger.Interfaces
{
    public interface ILedgerProvider : ILedgerComponent, ILedgerExecutor, IComponentConfig, ILedgerProviderConfiguration
    {
        void AddEntityToLedger(UiLedger entity);

        void AddEntitiesToLedger(IEnumerable<UiLedger> entities);

        Task<int> CommitAsync(UiLedger entity);
    }
}
