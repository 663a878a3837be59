/*
 * Builds a listener for a connection string and consumer id, wiring in the given callback;
 * ConsumerService supplies its ProcessMessage as that callback.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.Messaging.Abstractions;

public interface IListenerFactory
{
    IListener CreateListener(
        string connectionString,
        string consumerId,
        System.Func<EventWrapper, CancellationToken, Task> listenerOnMessageReceived);
}
