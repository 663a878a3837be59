using System.Collections.Generic;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Core.Model.Webhooks
{
    /// <summary>
    /// A tenant's webhook: the address events are posted to, the secret that signs them, and the
    /// events it wants (all of them, or those listed).
    /// </summary>
    public class UiWebhook : FullAuditedEntity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public string Url { get; set; }

        public bool Enabled { get; set; }

        public string Secret { get; set; }

        public bool SubscribeToAllEvents { get; set; }

        public bool AllowInsecureSsl { get; set; }

        public ICollection<UiWebhookEvent> Events { get; set; } = new List<UiWebhookEvent>();
    }

    /// <summary>
    /// One event type a webhook subscribes to.
    /// </summary>
    public class UiWebhookEvent : Entity<long>
    {
        public long WebhookId { get; set; }

        public string EventType { get; set; }
    }

    /// <summary>
    /// What the webhook cache keeps of a subscribed webhook.
    /// </summary>
    public class WebhookCacheData
    {
        public long Id { get; set; }

        public string Url { get; set; }

        public bool AllowInsecureSsl { get; set; }

        public string Secret { get; set; }
    }
}
