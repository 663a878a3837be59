namespace UiPath.Orchestrator.ServiceBus.Core
{
    /// <summary>
    /// Bound from options by the host: the connection string of the service bus namespace that the
    /// listeners read. Without one, no listener starts.
    /// </summary>
    public class ServiceBusConfiguration
    {
        public string ConnectionString { get; set; }
    }
}
