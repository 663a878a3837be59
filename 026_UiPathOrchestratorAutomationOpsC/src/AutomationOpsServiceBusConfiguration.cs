/*
 * Holds the topic and subscription names from options and turns them into a listener configuration
 * with a fixed name and telemetry operation name.
 */
using UiPath.Orchestrator.ServiceBus.Core;

namespace UiPath.Orchestrator.AutomationOps.Core
{
    public class AutomationOpsServiceBusConfiguration
    {
        public string TopicName { get; set; }
        public string SubscriptionName { get; set; }

        public ServiceBusListenerConfig ToServiceBusListenerConfig()
        {
            return new ServiceBusListenerConfig
            {
                Name = "Automation Ops Governance",
                Subscription = SubscriptionName,
                Topic = TopicName,
                TelemetryOperationName = "AutomationOpsGovRefresh"
            };
        }
    }
}
