/*
 * Caller-facing description of a ledger event, converted into the stored UiLedger form by
 * ToUiLedger.
 */
using System;
using UiPath.Platform.Ledger.Model;

namespace UiPath.Platform.Ledger.Common
{
    public class LedgerEntryData
    {
        public string EventName { get; set; }
        public int? TenantId { get; set; }
        public Guid? TenantKey { get; set; }
        public Guid? UserKey { get; set; }
        public Guid? AccountKey { get; set; }
        public object CustomData { get; set; }
        public LedgerState State { get; set; } = LedgerState.Create;
        public Guid? CorrelationId { get; set; }
        /// <summary>
        /// Properties the caller left unset stay null. CustomData becomes JSON with null values
        /// omitted, or "" if serialization throws a JsonException. CreationTime is the UTC time of
        /// this call. LedgerId, EntityId, EntityName and PartitionId are not set.
        /// </summary>
        public UiLedger ToUiLedger()
        {
            return new UiLedger
            {
                EventName = this.EventName,
                TenantId = this.TenantId,
                TenantKey = this.TenantKey,
                AccountKey = this.AccountKey,
                UserKey = this.UserKey,
                State = State,
                CustomData = LedgerConvert.Serialize(CustomData),
                CorrelationId = CorrelationId,
                CreationTime = DateTime.UtcNow
            };
        }
    }
}
