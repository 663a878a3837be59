/*
 * Routes each trigger call to the ledger bus or the in-memory bus, based on a feature flag checked
 * on every call.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Core.FeatureFlags;

namespace UiPath.Orchestrator.Webhooks.Core
{
    /// <summary>
    /// Module-specific dispatcher for webhook events, ledger or in-memory based.
    /// </summary>
    public sealed class WebhookEventBusProxy : IWebhookEventBus
    {
        private readonly FeatureOptions _featureOptions;
        private readonly InMemoryWebhookEventBus _inMemoryBus;
        private readonly LedgerWebhookEventBus _ledgerBus;

        /// <summary>
        /// Creates a new instance of <see cref="WebhookEventBusProxy"/>.
        /// </summary>
        public WebhookEventBusProxy(IOptions<FeatureOptions> featureOptions, InMemoryWebhookEventBus inMemoryBus, LedgerWebhookEventBus ledgerBus)
        {
            // Reads the options value once here; later changes to the options object are not
            // picked up, though the flag itself is read per call.
            _featureOptions = featureOptions.Value;
            _inMemoryBus = inMemoryBus;
            _ledgerBus = ledgerBus;
        }

        /// <inheritdoc/>
        public Task TriggerAsync(IWebhookEvent webhookEvent) =>
            GetEventBus().TriggerAsync(webhookEvent);

        /// <inheritdoc/>
        public Task TriggerImmediateAsync(IWebhookEvent webhookEvent) =>
            GetEventBus().TriggerImmediateAsync(webhookEvent);

        /// <summary>
        /// A true flag sends events to the ledger bus, a false one to the in-memory bus.
        /// </summary>
        internal IWebhookEventBus GetEventBus() =>
            _featureOptions.WebhookLedgerIntegrationEnabled ? _ledgerBus : _inMemoryBus;
    }
}
