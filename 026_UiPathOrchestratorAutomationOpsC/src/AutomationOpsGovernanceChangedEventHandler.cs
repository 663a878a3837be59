/*
 * Handles governance change messages from the service bus. For each message it builds telemetry
 * properties, invalidates the governance cache entry for the account and product, records the End
 * telemetry event, then raises a local GovernanceChangedEventData on the ABP event bus. The cache,
 * telemetry provider and logger come in through the constructor, while the event bus is a settable
 * property.
 */
using Abp.Dependency;
using Abp.Events.Bus;
using Castle.Core.Logging;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Events;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.ServiceBus.Core;
using UiPath.Orchestrator.Telemetry.Abstractions;

namespace UiPath.Orchestrator.AutomationOps.Core
{
    public class AutomationOpsGovernanceChangedEventHandler : IServiceBusEventHandler<AutomationOpsGovernanceChangeEvent>, ITransientDependency
    {
        public const string HandledAutomationOpsGovernanceChangeEndEvent = "AutomationOps.ServiceBus.GovernanceChange.End";
        public const string HandledAutomationOpsGovernanceChangeErrorEvent = "AutomationOps.ServiceBus.GovernanceChange.Error";
        private readonly ITelemetryProvider _telemetryProvider;
        private readonly ILogger _logger;
        private readonly IGovernanceCache _governanceCache;

        public AutomationOpsGovernanceChangedEventHandler(
            ITelemetryProvider telemetryProvider,
            IGovernanceCache governanceCache,
            ILogger logger)
        {
            _governanceCache = governanceCache;
            _telemetryProvider = telemetryProvider;
            _logger = logger;
            // Until the container sets the EventBus property, the trigger in HandleAsync goes to
            // the null bus, so no local subscriber is notified.
            EventBus = NullEventBus.Instance;
        }

        public IEventBus EventBus { get; set; }

        /// <summary>
        /// The steps run in order: if cache invalidation throws, the End telemetry event is not
        /// tracked and the local event is not raised.
        /// </summary>
        public async Task HandleAsync(AutomationOpsGovernanceChangeEvent governanceChangedEvent, CancellationToken ctx = default(CancellationToken))
        {
            _logger.Debug($"Starting processing automation ops governance event for account id = {governanceChangedEvent.AccountId}, product name = {governanceChangedEvent.ProductName}");

            var props = GetTelemetryProps(governanceChangedEvent);

            // Invalidation is keyed by both account and product, so other products' cached
            // governance for the same account stays in place.
            await _governanceCache.InvalidateAsync(governanceChangedEvent.AccountId, governanceChangedEvent.ProductName);
            _telemetryProvider.TrackEvent(HandledAutomationOpsGovernanceChangeEndEvent, props);

            // The local event carries only the account id, so subscribers do not learn which
            // product changed or the new enabled value.
            await EventBus.TriggerAsync(
                new GovernanceChangedEventData(governanceChangedEvent.AccountId)
            );

            _logger.Debug($"Handled automation ops governance changed event for account: {governanceChangedEvent.AccountId}, product name: {governanceChangedEvent.ProductName}");
        }

        /// <summary>
        /// AccountId is reported under the key organizationId, and Enabled is passed through as its
        /// raw string, which may be null.
        /// </summary>
        private static IDictionary<string, string> GetTelemetryProps(AutomationOpsGovernanceChangeEvent governanceChangeEvent)
        {
            return new Dictionary<string, string>
            {
                { "organizationId", governanceChangeEvent.AccountId },
                { "productName", governanceChangeEvent.ProductName },
                { "enabled", governanceChangeEvent.Enabled }
            };
        }
    }
}
