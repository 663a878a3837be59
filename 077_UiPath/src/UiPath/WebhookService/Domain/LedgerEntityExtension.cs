/*
 * Projects a ledger entry onto a new dictionary of id, entity name and state. LedgerId appears
 * twice, as text under EventId and raw under LedgerId.
 */
using System.Collections;
using System.Collections.Generic;
using DataAccess.Ledger.Interfaces;

namespace UiPath.WebhookService.Domain
{
    public static class LedgerEntityExtension
    {
        public static IDictionary Telemetry(this ILedger source) =>
            new Dictionary<string, object>
            {
                {"EventId", source.LedgerId.ToString()},
                {"EntityName", source.EntityName},
                {"LedgerState", source.State.ToString()},
                {"LedgerId", source.LedgerId}
            };
    }
}
