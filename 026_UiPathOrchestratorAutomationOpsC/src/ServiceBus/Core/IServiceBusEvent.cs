namespace UiPath.Orchestrator.ServiceBus.Core
{
    /// <summary>
    /// A message that arrives from a service bus topic as JSON.
    /// </summary>
    public interface IServiceBusEvent
    {
    }
}
