/*
 * Runs the interceptors that apply to an event DTO, using the given filter context.
 */
using System.Threading.Tasks;
using UiPath.Orchestrator.Webhooks.Dto;

namespace UiPath.Orchestrator.Webhooks.Interception
{
    public interface IWebhookEventInterceptorInvoker
    {
        Task InvokeInterceptorsAsync(WebhookEventDto eventDto, WebhookEventFilterContext context);
    }
}
