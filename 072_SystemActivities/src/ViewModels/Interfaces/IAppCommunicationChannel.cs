/*
 * Message channel: SendMessageAsync sends a string payload with optional cancellation. Incoming
 * payloads are handed to OnMessageReceived, and listeners subscribe to AppMessageReceived.
 */
using System.Threading.Tasks;
using System.Threading;

namespace System.Activities.ViewModels.Interfaces;

public interface IAppCommunicationChannel
{
    event EventHandler<AppMessageEventArgs> AppMessageReceived;
    Task SendMessageAsync(string payload, CancellationToken ct = default);
    void OnMessageReceived(string payload);
}
