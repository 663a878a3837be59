/*
 * Contract for sending one SignalR event to the clients subscribed to it.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.SignalR.Abstractions.SignalREvents;

namespace UiPath.TestManagementHub.SignalR.Dispatchers;
public interface ISignalREventDispatcher
{
    public Task DispatchAsync(SignalREventBase updateEvent);
}
