/*
 * Wraps one ledger entity for a subscriber and client; MessageId, a new Guid, and CreationTime,
 * the current UTC time, are fixed at construction.
 */
using System;
using DataAccess.Ledger.Interfaces;
using DataAccess.Ledger.Model;

namespace DataAccess.Ledger.Common
{
    public class LedgerMessage : ILedgerMessage
    {
        public LedgerMessage()
        {
            MessageId = Guid.NewGuid();
            CreationTime = DateTime.UtcNow;
        }
        public Guid MessageId { get; }

        public UiLedger Entity { get; set; }

        public DateTime CreationTime { get; }

        public string SubscriberId { get; set; }

        public string ClientId { get; set; }
    }
}
