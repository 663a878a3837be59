using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config.Interfaces;

namespace UiPath.Platform.Ledger.Interfaces;

/// <summary>
/// Component that is capable of subscribing and retrieving messages from a specific topic.
/// </summary>
public interface ILedgerSubscriber : ILedgerComponent, ILedgerExecutor, IComponentConfig,
    ILedgerSubscriberConfiguration
{
    /// <summary>
    /// Attaches a listener for one message at a time to all topics in <paramref name="topics"/>.
    /// </summary>
    /// <param name="topics"></param>
    /// <param name="onMessagesReceived"></param>
    void Subscribe(IEnumerable<LedgerTopic> topics, Func<LedgerMessage, CancellationToken, Task> onMessagesReceived);

    /// <summary>
    /// Attaches a listener for one message at a time to all the topics applicable to the Subscriber.
    /// </summary>
    /// <param name="onMessagesReceived"></param>
    void Subscribe(Func<LedgerMessage, CancellationToken, Task> onMessagesReceived);

    /// <summary>
    /// Attaches a listener for multiple messages at a time to all topics in <paramref name="topics"/>.
    /// Useful in batching scenarios.
    /// Each call to the receiver is guaranteed to return non-empty messages and a non-null Head.
    /// It is still possible to receive the same message multiple times.
    /// </summary>
    /// <param name="topics"></param>
    /// <param name="onMessagesReceived"></param>
    void BatchSubscribe(IEnumerable<LedgerTopic> topics,
        Func<IEnumerable<LedgerMessage>, CancellationToken, Task> onMessagesReceived);

    /// <summary>
    /// Attaches a listener for multiple messages at a time to all the topics applicable to the Subscriber.
    /// Useful in batching scenarios.
    /// Each call to the receiver is guaranteed to return non-empty messages and a non-null Head.
    /// It is still possible to receive the same message multiple times.
    /// </summary>
    /// <param name="onMessagesReceived"></param>
    void BatchSubscribe(Func<IEnumerable<LedgerMessage>, CancellationToken, Task> onMessagesReceived);
}
