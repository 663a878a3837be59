namespace UiPath.Orchestrator.ServiceBus.Core
{
    /// <summary>
    /// One listener: the topic and subscription it reads, its name in logs and the operation name
    /// its messages are handled under.
    /// </summary>
    public class ServiceBusListenerConfig
    {
        public string Name { get; set; }
        public string Topic { get; set; }
        public string Subscription { get; set; }
        public string TelemetryOperationName { get; set; }
    }
}
