namespace UiPath.Orchestrator.SQL.Client
{
    /// <summary>
    /// A row of the WebhookEvents table: one event type that a webhook subscribes to.
    /// </summary>
    public class WebhookEvents
    {
        public long Id { get; set; }
        public long WebhookId { get; set; }
        public string EventType { get; set; }

        public virtual Webhooks Webhook { get; set; }
    }
}
