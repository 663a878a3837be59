/*
 * Builds a UiLedger row from an entity and the data of one ledger entry, stamped with the current
 * UTC time.
 */
using Newtonsoft.Json.Linq;
using System;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Model;

namespace UiPath.Platform.Ledger.Interfaces
{
    public static class LedgerEntityExtensions
    {
        public static UiLedger ToUiLedger(this ILedgerEntity ledgerEntity, LedgerEntryData ledgerEntryData)
        {
            // Values in ledgerEntryData take priority. Custom data falls back to the entity's own
            // data, and the event name falls back to one derived from the entity and state, only
            // when they are null; an empty string is kept as given.
            return new UiLedger
            {
                EntityId = ledgerEntity.GetEntityId(),
                EntityName = ledgerEntity.GetEntityName(),
                CustomData = LedgerConvert.Serialize(ledgerEntryData.CustomData ?? ledgerEntity.GetCustomData()),
                EventName = (ledgerEntryData.EventName ?? StandardEventNames.ToEventName(ledgerEntity, ledgerEntryData.State)),
                CreationTime = DateTime.UtcNow,
                State = ledgerEntryData.State,
                TenantId = ledgerEntryData.TenantId,
                TenantKey = ledgerEntryData.TenantKey,
                AccountKey = ledgerEntryData.AccountKey,
                UserKey = ledgerEntryData.UserKey,
                CorrelationId = ledgerEntryData.CorrelationId
            };
        }
    }
}
