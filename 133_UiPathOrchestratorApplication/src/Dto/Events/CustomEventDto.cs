using System.Collections.Generic;
using UiPath.Orchestrator.Application.Webhooks;
using UiPath.Orchestrator.Webhooks.Configuration;
using UiPath.Orchestrator.Webhooks.Dto;

namespace UiPath.Orchestrator.Application.Dto.Events
{
    /// <summary>
    /// An event with data of the sender's choosing; it cannot be subscribed to.
    /// </summary>
    [WebhookEvent(WebhookEvents.Custom)]
    public class CustomEventDto : WebhookEventDto
    {
        public IDictionary<string, object> EventData { get; set; }
    }
}
