/*
 * Contract for a component that writes ledger rows. It accepts UiLedger entries singly or in bulk,
 * and CommitAsync returns an integer for a single entry.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Platform.Ledger.Model;
using UiPath.Platform.Ledger.Config.Interfaces;

namespace UiPath.Platform.Ledger.Interfaces
{
    public interface ILedgerProvider : ILedgerComponent, ILedgerExecutor, IComponentConfig, ILedgerProviderConfiguration
    {
        void AddEntityToLedger(UiLedger entity);
        void AddEntitiesToLedger(IEnumerable<UiLedger> entities);
        Task<int> CommitAsync(UiLedger entity);
    }
}
