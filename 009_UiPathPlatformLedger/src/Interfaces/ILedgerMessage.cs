/*
 * A delivered ledger message: a per-instance id and creation time, the ledger row, and the
 * subscriber and client it went to.
 */
using System;
using UiPath.Platform.Ledger.Model;

namespace UiPath.Platform.Ledger.Interfaces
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
