using System.Threading.Tasks;
using UiPath.Orchestrator.Webhooks.Dto;

namespace UiPath.Orchestrator.Webhooks.Interception
{
    /// <summary>
    /// Defines an asynchronous interceptor of a webhook event filter.
    /// </summary>
    /// <typeparam name="TPayload">The event DTO type.</typeparam>
    public interface IWebhookEventInterceptor<in TPayload>
        where TPayload : WebhookEventDto
    {
        /// <summary>
        /// The action executed when the associated event is triggered.
        /// </summary>
        /// <returns>The task associated with the execution of the asynchronous operation.</returns>
        Task OnExecutionAsync(TPayload payload, WebhookEventFilterContext context);
    }
}
