/*
 * Describes one ledger record: its id, the entity it records, state, creation time, serialized
 * custom data, and optional correlation and tenant ids.
 */
using System;
using UiPath.Platform.Ledger.Common;

namespace UiPath.Platform.Ledger.Interfaces
{
    public interface ILedger
    {
        string EntityId { get; set; }
        long LedgerId { get; set; }
        string EntityName { get; set; }
        Guid? CorrelationId { get; set; }
        string CustomData { get; set; }

        LedgerState State { get; set; }

        DateTime CreationTime { get; set; }

        int? TenantId { get; set; }
    }
}
