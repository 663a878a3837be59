namespace UiPath.TestManagementHub.Common.Messaging;

using System.Threading.Tasks;

public interface IHandle<T> : ISubscriber<T> where T : IEvent
{
    /// <summary>
    /// Handles an event of type <typeparamref name="T"/> by calling the implementing handler's 'Handle' method.
    /// </summary>
    /// <param name="message">The event context, containing the event to handle</param>
    Task Handle(T message);
}
