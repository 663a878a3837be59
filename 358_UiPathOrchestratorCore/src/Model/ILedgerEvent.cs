/*
 * Ledger entity that carries an event id and an optional tenant id.
 */
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Orchestrator.Core.Model
{
    public interface ILedgerEvent : ILedgerEntity
    {
        string EventId { get; set; }

        int? TenantId { get; set; }
    }
}
