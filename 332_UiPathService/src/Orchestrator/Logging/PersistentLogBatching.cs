using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using LiteDB;
using Nito.AsyncEx;
using UiPath.Service.Core;
using UiPath.Service.Orchestrator.Core;
using UiPath.Shared;
using UiPath.Shared.Configuration;
using UiPath.Shared.Threading;

namespace UiPath.Service.Orchestrator.Logging;

/// <summary>
/// Buffers posted messages in memory, persists them to a LiteDB file, and feeds stored entries to
/// the batch handler in batches. Entries are removed only after the handler reports them consumed.
/// </summary>
public sealed class PersistentLogBatching<T> : IMessageBatching<T>, IAsyncDisposable
{
    private readonly BufferBlock<T> _storageQueue = new();
    private readonly CancellationTokenSource _cancellation = new();
    /// <summary>
    /// Both loops and GetState run on this exclusive scheduler, so database access never overlaps,
    /// though awaits inside a loop let the other run.
    /// </summary>
    private readonly TaskScheduler _scheduler = new ConcurrentExclusiveSchedulerPair().ExclusiveScheduler;
    private readonly AsyncManualResetEvent _forceFlushEvent = new();

    private IPersistentLogSettings _persistentLogSettings;

    private const string _shrinkTableName = "ShrinkCounter";

    private bool _initialized;
    private bool _disposed;
    private bool _shouldAbandon;
    private int _shrinkCounter;

    private MessageBatchHandler<T> _batchHandler;

    private string _databasePath;
    private LiteDatabase _database;
    private ILiteCollection<T> _table;

    private Task _storageTask;
    private Task _consumerTask;

    public void Initialize(IPersistentLogSettings persistentLogSettings, MessageBatchHandler<T> batchHandler)
    {
        if (_initialized)
        {
            throw new InvalidOperationException("Logging already initialized.");
        }

        _initialized = true;
        _persistentLogSettings = persistentLogSettings;
        _batchHandler = batchHandler;

        _databasePath = GetDatabasePath(_persistentLogSettings.LogsDatabaseKey);
        // Exclusive mode keeps the file open to this process only, which is why it must be
        // disposed before it can be moved aside.
        _database = new LiteDatabase(new ConnectionString { Filename = _databasePath, Connection = LiteDB.ConnectionType.Direct });
        _table = _database.GetCollection<T>("LogMessage");

        // The consumer starts before the storage loop, but both share one scheduler, so neither
        // touches the database concurrently.
        _consumerTask = RunUntilCanceled(ConsumerLoop);
        _storageTask = RunUntilCanceled(StorageLoop);
    }

    public void PostMessage(T message)
    {
        if (!_initialized)
        {
            throw new InvalidOperationException("Logging not initialized.");
        }
        if (_disposed)
        {
            throw new ObjectDisposedException("Logging disposed.");
        }
        // After a fatal error new messages are dropped silently rather than queued with nothing
        // left to store them.
        if (_shouldAbandon)
        {
            return;
        }

        _storageQueue.Post(message);
    }

    private async Task StorageLoop()
    {
        // Ends when the queue completes or throws OperationCanceledException once cancellation is
        // requested.
        while (await _storageQueue.OutputAvailableAsync(_cancellation.Token))
        {
            // Drains everything queued so far into one bulk insert rather than one insert per
            // message.
            if (_storageQueue.TryReceiveAll(out var batch))
            {
                _table.InsertBulk(batch);
            }
        }
    }

    private async Task ConsumerLoop()
    {
        // Restores the count of delivered entries saved at the last clean dispose, so the 50,000
        // threshold spans restarts.
        _shrinkCounter = _database.GetSingleValueOrDefault<int>(_shrinkTableName);

        while (true)
        {
            var msgBatch = TakeBatch();
            if (msgBatch.Length > 0)
            {
                // handle the batch; we must send as many logs as possible in order to avoid the sink handling
                // thousands of bulk requests while catching up in case we were disconnect from the server
                var args = new MessageBatchArguments<T>(msgBatch, _cancellation.Token);

                // Task.Run keeps the handler off the exclusive scheduler, so the storage loop can
                // keep inserting while a batch is being sent.
                await Task.Run(() => _batchHandler(args));

                // Only ids the handler put in Consumed are deleted; anything else stays and is
                // taken again in the next batch.
                DeleteEntries(args.Consumed);
                ShrinkOnConsumed(args.Consumed.Count);

                // wait for the flush period because we want the consumer to send large bulk updates
                if (msgBatch.Length < _persistentLogSettings.LogsMaxBatchSize)
                {
                    var forceFlushTask = _forceFlushEvent.WaitAsync();
                    // The outer await rethrows cancellation from the delay, ending the loop; a set
                    // flush event cuts the wait short.
                    await await Task.WhenAny(Task.Delay(_persistentLogSettings.LogsFlushInterval, _cancellation.Token), forceFlushTask);
                }
            }
            else
            {
                // if the table is empty wait for new logs
                Shrink();
                // Polls every 300 ms when nothing is stored, calling Shrink on each empty pass.
                await Task.Delay(300, _cancellation.Token);
            }
        }
    }

    private T[] TakeBatch()
    {
        // at this point if we crash and recover the chunk will be delivered again (rinse, repeat) :( FingersCrossed
        // another solution exists is to have one more table to account for logs state (PENDING, STARTED, etc.)
        return _table.FindAll().Take(_persistentLogSettings.LogsMaxBatchSize).ToArray();
    }

    private void DeleteEntries(IList<ObjectId> consumed)
    {
        // ids are of BsonType.ObjectId, convert them to BsonValue and delete them all at once
        _table.DeleteMany(Query.In("_id", new BsonArray(consumed.Select(item => new BsonValue(item)))));
    }

    private void ShrinkOnConsumed(int consumed)
    {
        // shrink database occassionally - first shrink happens at delivery of 50k entries
        _shrinkCounter += consumed;
        // Example: batches of 30,000 and 25,000 bring the counter to 55,000, which triggers a
        // shrink and resets it to zero.
        if (_shrinkCounter > 50_000)
        {
            Shrink();
            _shrinkCounter = 0;
        }
    }

    private void Shrink()
    {
        // shrink database when it becomes larger than 10MB
        if (new FileInfo(_databasePath).Length > 10_000_000)
        {
            _database.Rebuild();
            Trace.TraceWarning("Logging database shrunk");
        }
    }

    private Task RunUntilCanceled(Func<Task> task)
    {
        return _scheduler.Run(async () =>
        {
            try
            {
                await task();
            }
            catch (OperationCanceledException)
            {
                Trace.TraceInformation($"{task.Method.Name}: logging task canceled");
            }
            catch (Exception ex)
            {
                // Any other failure cancels both loops and marks the store to be set aside at
                // dispose.
                ex.Trace("Logging fatal error");

                _cancellation.Cancel();
                _shouldAbandon = true;
            }
        });
    }

    public async ValueTask DisposeAsync()
    {
        if (!_initialized || _disposed)
        {
            return;
        }

        _disposed = true;

        _storageQueue.Complete();
        await _storageTask;
        _cancellation.Cancel();
        // Waits for both loops to stop before the database is touched or disposed.
        await Task.WhenAll(_storageTask, _consumerTask);
        _cancellation.Dispose();

        if (_shouldAbandon)
        {
            _database.Dispose();

            var backupPath = GetBackupPath();
            // The database must be disposed first, since exclusive mode holds the file open.
            File.Move(_databasePath, backupPath);

            Trace.TraceError($"Logging database abandoned, moved to {backupPath}");
        }
        else
        {
            // The counter is persisted only on a clean shutdown; an abandoned store keeps no
            // counter.
            _database.SetSingleValue(_shrinkTableName, _shrinkCounter);
            _database.Dispose();
        }
    }

    internal static string GetDatabasePath(string key)
    {
        // Base64 of the key gives a file name per key; padding is trimmed since '=' adds nothing
        // to the name, and '/' becomes '_' so the name is not read as a folder.
        var fileName = Convert.ToBase64String(Encoding.UTF8.GetBytes(key)).TrimEnd('=').Replace('/', '_');
        var batchedLogsPath = UserConfiguration.BatchedLogsPath;
        Directory.CreateDirectory(batchedLogsPath);
        return Path.ChangeExtension(Path.Combine(batchedLogsPath, fileName), ".db");
    }

    private string GetBackupPath()
    {
        // Takes the first free suffix from bak1 to bak100; if all exist, First throws
        // InvalidOperationException.
        return Enumerable.Range(1, 100)
            .Select(i => Path.ChangeExtension(_databasePath, $"bak{i}"))
            .First(path => !File.Exists(path));
    }

    public async Task FlushLogs(CancellationToken ct)
    {
        try
        {
            // Ends the consumer's flush-interval wait early while the event stays set.
            _forceFlushEvent.Set();

            // Polls until both the in-memory queue and the table are empty; only ct ends the wait
            // otherwise.
            while ((await GetState()).AnyPending())
            {
                await Task.Delay(TimeSpan.FromMilliseconds(50), ct);
            }
        }
        finally
        {
            // Reset in finally so a canceled flush does not leave every later wait skipped.
            _forceFlushEvent.Reset();
        }
    }

    public Task<LoggerState> GetState()
    {
        return _scheduler.Run(() => new LoggerState { LogsInTable = _table.Count(), LogsInMemory = _storageQueue.Count });
    }
}
