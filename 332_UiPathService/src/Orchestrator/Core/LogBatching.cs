using LiteDB;

namespace UiPath.Service.Orchestrator.Core;

/// <summary>
/// A log line waiting for the server, with the robot it belongs to; stored by its id until sent.
/// </summary>
public sealed class LogData
{
    public ObjectId Id { get; set; }
    public string Message { get; set; }
    public Guid RobotKey { get; set; }
}

/// <summary>
/// The server connection's log store: posted logs are sent in batches until flushed or disposed.
/// </summary>
public interface IMessageBatching : IAsyncDisposable
{
    void PostMessage(LogData message);
    Task Flush(CancellationToken ct = default);
}

public interface IMessageBatchingFactory
{
    IMessageBatching Create(IPersistentLogSettings settings, Func<MessageBatchArguments, Task> batchHandler);
}

/// <summary>
/// A batch of stored logs; the handler sets Consumed to the logs that the server took.
/// </summary>
public sealed class MessageBatchArguments
{
    public MessageBatchArguments(IReadOnlyCollection<LogData> batch, CancellationToken token)
    {
        Batch = batch;
        Token = token;
    }

    public IReadOnlyCollection<LogData> Batch { get; }
    public CancellationToken Token { get; }
    public IList<LogData> Consumed { get; set; } = Array.Empty<LogData>();
}
