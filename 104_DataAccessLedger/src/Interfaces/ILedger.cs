/*
 * Fields of one ledger row; CorrelationId and TenantId are the only nullable value-type fields.
 */
using DataAccess.Ledger.Common;
using System;

namespace DataAccess.Ledger.Interfaces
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
