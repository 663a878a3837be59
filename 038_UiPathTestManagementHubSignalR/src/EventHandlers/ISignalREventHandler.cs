/*
 * Contract for passing an event on to its consumers, called by producers of events.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.SignalR.Abstractions.SignalREvents;

namespace UiPath.TestManagementHub.SignalR.EventHandlers;
public interface ISignalREventHandler
{
    public Task NotifyConsumersAsync(SignalREventBase updateEvent);
}
