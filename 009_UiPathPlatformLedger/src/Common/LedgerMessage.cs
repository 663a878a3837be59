/*
 * Carries one ledger row and records how its handler settled it. Defer, Complete and Fail set a
 * private status that starts as Pending, and the internal Is* flags read it back. Any status other
 * than Pending counts as acked.
 */
using System;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Model;

namespace UiPath.Platform.Ledger.Common
{
    public class LedgerMessage : ILedgerMessage
    {
        /// <summary>
        /// MessageId and CreationTime are assigned when the object is built, not read from the row.
        /// Reading the same ledger row twice therefore gives two different ids, so compare messages
        /// by Entity.LedgerId instead.
        /// </summary>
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

        public string PartitionId { get; set; }

        internal string? DeferralId { get; private set; }

        private LedgerMessageStatus _status;

        public void Defer(string deferralId)
        {
            DeferralId = deferralId;
            _status = LedgerMessageStatus.Deferred;
        }

        public void Complete(string deferralId)
        {
            DeferralId = deferralId;
            _status = LedgerMessageStatus.Completed;
        }

        /// <summary>
        /// This overload leaves DeferralId as it was, so a deferral id set earlier is kept.
        /// </summary>
        public void Complete()
        {
            _status = LedgerMessageStatus.Completed;
        }

        public void Fail()
        {
            _status = LedgerMessageStatus.Failed;
        }

        internal bool IsDeferred => _status == LedgerMessageStatus.Deferred;

        internal bool IsCompleted => _status == LedgerMessageStatus.Completed;

        internal bool IsFailed => _status == LedgerMessageStatus.Failed;

        internal bool IsAcked => IsDeferred || IsCompleted || IsFailed;

    }
}
