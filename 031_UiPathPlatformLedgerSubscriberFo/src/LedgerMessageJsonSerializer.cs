/*
 * Turns a ledger message into the UTF-8 JSON body that the publisher sends, copying the entity's
 * fields onto an event wrapper.
 */
using System.Text.Json;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.SubscriberForwarders.Core;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.RabbitMQ;

public class LedgerMessageJsonSerializer : ILedgerMessageSerializer
{
    public ReadOnlyMemory<byte> ToByteData(LedgerMessage ledgerMessage)
    {
        // EntityId is published as EventId and CustomData as EventContent; no serializer options
        // are passed, so System.Text.Json defaults decide names and formatting.
        return JsonSerializer.SerializeToUtf8Bytes(
           new EventWrapper
           {
               CorrelationId = ledgerMessage.Entity.CorrelationId,
               EventId = ledgerMessage.Entity.EntityId,
               EventName = ledgerMessage.Entity.EventName,
               TenantKey = ledgerMessage.Entity.TenantKey,
               EventContent = ledgerMessage.Entity.CustomData,
               UserKey = ledgerMessage.Entity.UserKey,
               CreationTime = ledgerMessage.Entity.CreationTime
           }).AsMemory();
    }
}
