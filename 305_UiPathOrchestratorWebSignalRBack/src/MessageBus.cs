using System.Collections.Concurrent;

namespace UiPath.Orchestrator.Web.SignalR.BackwardsCompatibility;

/// <summary>
/// Message bus is responsible for determining if a new message is available for a topic,
/// and notifying readers about a new topic message.
/// </summary>
public abstract class MessageBus
{
    /// <summary>
    /// How long a topic is kept after a write or after a read times out.
    /// </summary>
    private const long WriteSlidingExpirationMs = 5 * 1000;

    /// <summary>
    /// How often expired topics are removed.
    /// </summary>
    private const long ScanFrequencyMs = 60 * 1000;

    /// <summary>
    /// Keys are case-insensitive so license keys differing in case share one topic.
    /// </summary>
    private readonly ConcurrentDictionary<string, MessagePromise> _topics;
    private long _lastScan;

    public abstract long LastMessageId { get; }

    protected MessageBus()
    {
        _topics = new(StringComparer.OrdinalIgnoreCase);
    }

    public virtual Task StartAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Publishes a new message for the topic
    /// </summary>
    /// <param name="topic">Topic to notify</param>
    public abstract Task PublishAsync(string topic);

    /// <summary>
    /// Checks if there is a new message
    /// </summary>
    /// <returns>ID of the message that can be retrieved</returns>
    public ValueTask<long> ReadAsync(string topic, long cursor, TimeSpan timeout)
    {
        // A new topic starts at the bus's last ID, so earlier messages do not wake the first
        // reader.
        var messagePromise = _topics.GetOrAdd(topic, static (_, id) => new MessagePromise(id), LastMessageId);
        // Taken before the cursor check so a write landing in between still completes this task.
        var messageIdTask = messagePromise.NextMessageId;

        // Optimize for happy path: there is a message.
        if (cursor < messagePromise.LastMessageId)
        {
            return new(messagePromise.LastMessageId);
        }

        // We don't want to keep around a dictionary of topics with done or close to time out reads,
        // since doing so could lead to unbounded memory consumption.
        var currentTime = Environment.TickCount64;
        // Lives until the read's timeout plus 5 s, so waiting readers are not removed mid-poll.
        messagePromise.ExpiresAt = currentTime + (long)timeout.TotalMilliseconds + WriteSlidingExpirationMs;

        StartScanForExpiredMessages(currentTime);

        return new(messageIdTask);
    }

    /// <summary>
    /// Writes a new message.
    /// </summary>
    /// <param name="topic">Topic to notify</param>
    /// <param name="messageId">The sequence number of the message</param>
    protected void WriteMessage(string topic, long messageId)
    {
        // A topic created by a write starts at that ID, so TryWrite does not advance it; only
        // existing readers are notified.
        var messagePromise = _topics.GetOrAdd(topic, static (_, id) => new MessagePromise(id), messageId);

        var currentTime = Environment.TickCount64;
        messagePromise.TryWrite(messageId, currentTime + WriteSlidingExpirationMs);

        StartScanForExpiredMessages(currentTime);
    }

    /// <param name="currentTime"><see cref="Environment.TickCount64"/></param>
    private long StartScanForExpiredMessages(long currentTime)
    {
        // Runs at most once a minute; the unlocked check may let two scans overlap, which only
        // repeats removals.
        if (currentTime > _lastScan + ScanFrequencyMs)
        {
            _lastScan = currentTime;

            // Scan in the background.
            ThreadPool.QueueUserWorkItem(static messageBus =>
            {
                foreach (var topic in messageBus._topics)
                {
                    // Compared against the scan start time, so topics touched since then survive.
                    if (topic.Value.ExpiresAt < messageBus._lastScan)
                    {
                        messageBus._topics.TryRemove(topic.Key, out _);
                    }
                }
            }, this, false);
        }

        return currentTime;
    }

    /// <summary>
    /// Per-topic state: last message ID and a task completed on the next write.
    /// </summary>
    private sealed class MessagePromise
    {
        /// <summary>
        /// Asynchronous continuations keep waiting polls from running inside the writer's lock.
        /// </summary>
        private TaskCompletionSource<long> _nextCompletion = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public MessagePromise(long lastMessageId)
        {
            LastMessageId = lastMessageId;
        }

        public long LastMessageId { get; private set; }

        public Task<long> NextMessageId => _nextCompletion.Task;

        internal long ExpiresAt { get; set; }

        public bool TryWrite(long messageId, long newExpiration)
        {
            // Double-checked so stale or duplicate IDs skip the lock; equal or lower IDs return
            // false.
            if (LastMessageId < messageId)
            {
                lock (this)
                {
                    if (LastMessageId < messageId)
                    {
                        LastMessageId = messageId;
                        ExpiresAt = newExpiration;
                        _nextCompletion.TrySetResult(messageId);
                        // Replaced after completing so later readers wait for the following
                        // message.
                        _nextCompletion = new(TaskCreationOptions.RunContinuationsAsynchronously);
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
