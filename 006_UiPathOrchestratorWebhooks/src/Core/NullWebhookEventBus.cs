using System.Threading.Tasks;

namespace UiPath.Orchestrator.Webhooks.Core
{
    /// <summary>
    /// Webhook event bus implementation that does nothing (NO-OP pattern).
    /// </summary>
    internal sealed class NullWebhookEventBus : IWebhookEventBus
    {
        /// <summary>
        /// Gets a singleton instance of <see cref="NullWebhookEventBus"/>.
        /// </summary>
        public static IWebhookEventBus Instance { get; } = new NullWebhookEventBus();

        /// <summary>
        /// Private constructor; every trigger completes at once and drops the event.
        /// </summary>
        private NullWebhookEventBus()
        {
        }

        /// <inheritdoc/>
        public Task TriggerAsync(IWebhookEvent webhookEvent) => Task.CompletedTask;

        /// <inheritdoc/>
        public Task TriggerImmediateAsync(IWebhookEvent webhookEvent) => Task.CompletedTask;
    }
}
