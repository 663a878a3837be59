using System.Threading.Tasks;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Model
{
    /// <summary>
    /// Writes published events to the events ledger, where their subscribers read them.
    /// </summary>
    public interface IEventsLedgerProvider
    {
        Task AddEventToLedgerAsync(LedgerBaseEvent ledgerEvent);
    }
}
