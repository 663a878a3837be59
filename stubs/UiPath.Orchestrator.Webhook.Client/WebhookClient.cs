// Stand-in for the orchestrator's webhook client library: only the members that the parts call
// (the SQL webhook client of part 297 and the webhook service's subscriber store).
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.Web.Client20191.Models;

namespace UiPath.Orchestrator.Webhook.Client
{
    /// <summary>Lists the webhooks of a tenant that the webhook service delivers to.</summary>
    public interface IOrchestratorWebhookClientContract
    {
        Task<IReadOnlyList<WebhookDto>> GetSubscribersAsync(long TenantId, CancellationToken cancellationToken);
    }

    /// <summary>A failed call to the orchestrator, with the reason and the status it answers.</summary>
    public class OrchestratorClientException : Exception
    {
        public OrchestratorClientException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public string Reason { get; set; }

        public HttpStatusCode StatusCode { get; set; }
    }
}

namespace UiPath.Orchestrator.Web.Client20191.Models
{
    public class WebhookDto
    {
        public long? Id { get; set; }

        public string Url { get; set; }

        public bool Enabled { get; set; }

        public string Secret { get; set; }

        public bool SubscribeToAllEvents { get; set; }

        public bool AllowInsecureSsl { get; set; }

        public IList<WebhookEventDto> Events { get; set; }
    }

    public class WebhookEventDto
    {
        public string EventType { get; set; }
    }
}
