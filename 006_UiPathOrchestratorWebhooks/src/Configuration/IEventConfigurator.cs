/*
 * Fluent contract for configuring one event payload type: name and group, subscribability,
 * interceptors and a source type.
 */
using UiPath.Orchestrator.Webhooks.Dto;
using UiPath.Orchestrator.Webhooks.Interception;

namespace UiPath.Orchestrator.Webhooks.Configuration
{
    public interface IEventConfigurator<TEvent>
        where TEvent : WebhookEventDto
    {
        IEventConfigurator<TEvent> Named(string name, string group = null);

        IEventConfigurator<TEvent> NotSubscribable();

        /// <summary>
        /// The constraint ties each interceptor to the same payload type as the configurator.
        /// </summary>
        IEventConfigurator<TEvent> Intercept<TInterceptor>()
            where TInterceptor : IWebhookEventInterceptor<TEvent>;

        IEventConfigurator<TEvent> Source<TSourceProvider>();
    }
}
