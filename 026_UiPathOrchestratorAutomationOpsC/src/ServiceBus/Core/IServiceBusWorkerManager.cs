namespace UiPath.Orchestrator.ServiceBus.Core
{
    /// <summary>
    /// Starts the listeners that hand service bus messages to their event handlers.
    /// </summary>
    public interface IServiceBusWorkerManager
    {
        void AddConnection<TEvent>(ServiceBusListenerConfig config)
            where TEvent : IServiceBusEvent;
    }
}
