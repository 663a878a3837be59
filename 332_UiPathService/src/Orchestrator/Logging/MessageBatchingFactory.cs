using UiPath.Service.Orchestrator.Core;

namespace UiPath.Service.Orchestrator.Logging;

/// <summary>
/// Makes the server connection's log store: logs kept in the persistent batching store, the handler's
/// consumed logs deleted by their ids.
/// </summary>
public sealed class MessageBatchingFactory : IMessageBatchingFactory
{
    public IMessageBatching Create(IPersistentLogSettings settings, Func<MessageBatchArguments, Task> batchHandler)
    {
        var batching = new PersistentLogBatching<LogData>();
        batching.Initialize(settings, async args =>
        {
            var logs = new MessageBatchArguments(args.Batch, args.Token);
            await batchHandler(logs);
            args.Consumed = logs.Consumed.Select(log => log.Id).ToList();
        });
        return new LogBatching(batching);
    }

    private sealed class LogBatching : IMessageBatching
    {
        private readonly PersistentLogBatching<LogData> _batching;

        public LogBatching(PersistentLogBatching<LogData> batching) => _batching = batching;

        public void PostMessage(LogData message) => _batching.PostMessage(message);

        public Task Flush(CancellationToken ct = default) => _batching.FlushLogs(ct);

        public ValueTask DisposeAsync() => _batching.DisposeAsync();
    }
}
