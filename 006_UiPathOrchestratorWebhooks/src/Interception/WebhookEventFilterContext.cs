/*
 * Mutable state handed to every interceptor of one event. An interceptor can stop processing by
 * setting Cancel, or can set which webhooks should receive the event.
 */
using System.Collections;
using System.Collections.Generic;

namespace UiPath.Orchestrator.Webhooks.Interception;

public class WebhookEventFilterContext
{
    /// <summary>
    ///     Gets or sets a value indicating if processing of this event should be canceled.
    /// </summary>
    public bool Cancel { get; set; } = false;

    /// <summary>
    ///     Webhook(s) by which the event should be delivered.
    /// </summary>
    public IEnumerable<IWebhook> Webhooks { get; set; } = null;
}
