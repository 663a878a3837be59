using System;
using System.Collections.Generic;

namespace UiPath.Orchestrator.SQL.Client
{
    /// <summary>
    /// A row of the orchestrator's Webhooks table: a tenant's delivery address, its secret and
    /// the events it takes.
    /// </summary>
    public class Webhooks
    {
        public long Id { get; set; }
        public int TenantId { get; set; }
        public string Url { get; set; }
        public bool Enabled { get; set; }
        public string Secret { get; set; }
        public bool SubscribeToAllEvents { get; set; }
        public bool AllowInsecureSsl { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? DeletionTime { get; set; }
        public DateTime? LastModificationTime { get; set; }
        public DateTime CreationTime { get; set; }

        public virtual ICollection<WebhookEvents> WebhookEvents { get; set; }
    }
}
