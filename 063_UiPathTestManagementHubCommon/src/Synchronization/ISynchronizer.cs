namespace UiPath.TestManagementHub.Common.Synchronization;

using System;
using System.Threading;
using System.Threading.Tasks;

public interface ISynchronizer
{
    /// <summary>
    /// The default timeout is 10000 ms; the worker gets its own token so it can stop when the lock
    /// is released or cancelled.
    /// </summary>
    Task LockAsync(Func<CancellationToken, Task> worker, int timeOutMs = 10000, CancellationToken ct = default);
    Task<TReturn> LockAsync<TReturn>(Func<CancellationToken, Task<TReturn>> worker, int timeOutMs = 10000, CancellationToken ct = default);
}
