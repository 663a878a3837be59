using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.ServiceBus.Core
{
    /// <summary>
    /// Handles the messages of one event type; resolved from the container for each message.
    /// </summary>
    public interface IServiceBusEventHandler<in TEvent>
        where TEvent : IServiceBusEvent
    {
        Task HandleAsync(TEvent serviceBusEvent, CancellationToken ctx = default);
    }
}
