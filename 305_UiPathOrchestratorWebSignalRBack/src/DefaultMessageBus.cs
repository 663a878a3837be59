/*
 * Numbers published messages from one shared counter that starts at zero and is incremented
 * atomically, so ids start at 1 and rise across all topics.
 */
namespace UiPath.Orchestrator.Web.SignalR.BackwardsCompatibility;

/// <summary>
/// Default implementation of <see cref="MessageBus"/>.
/// </summary>
internal sealed class DefaultMessageBus : MessageBus
{
    private long _lastMessageId = 0;

    public override long LastMessageId => _lastMessageId;

    public override Task PublishAsync(string topic)
    {
        WriteMessage(topic, Interlocked.Increment(ref _lastMessageId));
        return Task.CompletedTask;
    }
}
