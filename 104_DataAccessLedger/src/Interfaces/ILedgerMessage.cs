/*
 * Message shape; the id and creation time are read-only, while the entity and routing ids are
 * settable.
 */
using DataAccess.Ledger.Model;
using System;

namespace DataAccess.Ledger.Interfaces
{
    public interface ILedgerMessage
    {
        Guid MessageId { get; }
        UiLedger Entity { get; set; }
        DateTime CreationTime { get; }
        string SubscriberId { get; set; }
        string ClientId { get; set; }
    }
}
