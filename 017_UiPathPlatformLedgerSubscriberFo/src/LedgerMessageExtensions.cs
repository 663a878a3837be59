/*
 * Turns a ledger message into an Event Hubs event whose body is the UTF-8 JSON of an EventWrapper
 * built from the message's entity fields.
 */
using Azure.Messaging.EventHubs;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.EventHub;

using System.Text;
using Newtonsoft.Json;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.SubscriberForwarders.Core;

public static class LedgerMessageExtensions
{
    /// <summary>
    /// Maps a ledger message to event hub event data (EventData).
    /// </summary>
    /// <param name="ledgerMessage">Ledger event.</param>
    /// <returns>EventHub event data.</returns>
    public static EventData ToEventData(this LedgerMessage ledgerMessage)
    {
        // The entity's EntityId becomes EventId and CustomData becomes EventContent; the other
        // fields keep their names.
        var content = new EventWrapper
                          {
                              CorrelationId = ledgerMessage.Entity.CorrelationId,
                              EventId = ledgerMessage.Entity.EntityId,
                              EventName = ledgerMessage.Entity.EventName,
                              TenantKey = ledgerMessage.Entity.TenantKey,
                              EventContent = ledgerMessage.Entity.CustomData,
                              UserKey = ledgerMessage.Entity.UserKey,
                              CreationTime = ledgerMessage.Entity.CreationTime
                          };

        // ContentType and the @version property let a consumer parse the body as JSON and pick the
        // schema version without inspecting the payload first.
        var data = new EventData(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(content)))
                       {
                           // The correlation id is also copied as text onto the event's own
                           // property, and left null when the entity has none.
                           CorrelationId = ledgerMessage.Entity.CorrelationId?.ToString(),
                           ContentType = "application/json",
                           Properties =
                           {
                               ["@version"] = 1, // the consumer will need to check the event version
                           },
                       };

        return data;
    }
}
