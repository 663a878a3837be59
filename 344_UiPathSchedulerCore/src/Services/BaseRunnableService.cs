using System;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using UiPath.Scheduler.Core.Extensions;

namespace UiPath.Scheduler.Core.Services
{
    /// <summary>
    /// Base class for long-running services.
    /// </summary>
    public abstract class BaseRunnableService : IDisposable
    {
        /// <summary>
        /// The logger is static and named after the namespace, so every service shares it.
        /// </summary>
        protected static readonly ILogger _logger = LogManager.GetLogger(typeof(BaseRunnableService).Namespace);
        /// <summary>
        /// This semaphore serializes start and stop. It is disposed in OnCleanup, so a start or
        /// stop racing disposal can fail.
        /// </summary>
        protected readonly SemaphoreSlim _syncSemaphore = new SemaphoreSlim(1, 1);
        protected CancellationTokenSource _cts;
        protected volatile bool _disposing;
        protected volatile bool _running;

        /// <summary>
        /// This will hold the service execution logic
        /// </summary>
        protected abstract Task OnExecuteAsync(CancellationToken ct);

        public Task ExecutorTask { get; private set; }

        public bool IsRunning => _running;

        public bool IsDisposing => _disposing;

        public bool IsDisposed { get; private set; }

        public bool LogServiceEvents { get; set; }

        public virtual string ServiceName => this.GetType().Name;

        public Task StartAsync(CancellationToken ct = default) => this.ServiceStartAsync(ct);

        protected virtual async Task<bool> ServiceStartAsync(CancellationToken ct = default)
        {
            this.ThrowIfDisposed();

            if (this.LogServiceEvents)
            {
                _logger.Info("Starting service " + this.GetServiceInfo());
            }

            var acquiredSemaphore = false;
            try
            {
                // When ct is cancelled while waiting, this returns false without throwing and the
                // semaphore is not held.
                if (!await this._syncSemaphore.WaitAsync(ct).TryCompleteAsync(ct))
                {
                    return false;
                }

                acquiredSemaphore = true;

                // Checking again under the lock stops two concurrent starts from launching two
                // executors.
                if (this.IsRunning || ct.IsCancellationRequested || this._disposing)
                {
                    return false;
                }

                // ExecuteAsync runs synchronously until its first await, so the CTS exists by the
                // time the call returns here. The flag is set first, so an executor that ends at
                // once clears it and does not leave the service marked as running.
                this._running = true;
                this.ExecutorTask = this.ExecuteAsync(ct);
                return true;
            }
            finally
            {
                if (acquiredSemaphore)
                {
                    _ = this._syncSemaphore.Release();
                }
            }
        }

        public Task StopAsync(CancellationToken ct = default) => this.ServiceStopAsync(ct);

        protected virtual async Task<bool> ServiceStopAsync(CancellationToken ct = default)
        {
            this.ThrowIfDisposed();

            if (this.LogServiceEvents)
            {
                _logger.Info("Stopping service " + this.GetServiceInfo());
            }

            var acquiredSemaphore = false;
            try
            {
                if (!await this._syncSemaphore.WaitAsync(ct).TryCompleteAsync(ct))
                {
                    return false;
                }

                acquiredSemaphore = true;

                if (!this.IsRunning || this.ExecutorTask == null)
                {
                    return false;
                }

                try
                {
                    this.SetCanceled();
                }
                finally
                {
                    // Waits for the executor to end, or for ct to be cancelled, so an executor
                    // that hangs cannot block a caller who can cancel.
                    await Task.WhenAny(this.ExecutorTask, Task.Delay(Timeout.Infinite, ct));
                }

                return true;
            }
            finally
            {
                if (acquiredSemaphore)
                {
                    _ = this._syncSemaphore.Release();
                }
            }
        }

        /// <summary>
        /// Call this method to have the long-running service execute.
        /// </summary>
        protected async Task ExecuteAsync(CancellationToken ct)
        {
            try
            {
                this.CreateExecutionResources();

                await this.InternalStartExecuteAsync(ct);

                // force awaitingI/O or wherever before logging the service starting execution
                await Task.Yield();

                _logger.Debug("Starting execution for service " + this.GetServiceInfo());

                // The execution body receives the service's own token, not the start token, so it
                // only stops through SetCanceled or Dispose.
                await this.OnExecuteAsync(this._cts.Token).TryInvokeAsync(this._cts.Token)
                    .LogErrorIfFailed(_logger, this.GetServiceInfo() + ".OnExecuteAsync has completed with failure");

                _logger.Debug("Shutting down service " + this.GetServiceInfo());

                await this.InternalEndExecuteAsync().TryInvokeAsync()
                    .LogErrorIfFailed(_logger, this.GetServiceInfo() + ".InternalEndExecuteAsync has completed with failure");
            }
            finally
            {
                try
                {
                    try
                    {
                        this.CleanupExecutionResources();
                    }
                    catch (Exception ex)
                    {
                        _logger.Exception(ex, this.GetServiceInfo() + ".CleanupExecutionResources error");
                    }

                    // When Dispose ran during execution it deferred cleanup, and the cleanup is
                    // finished here, after the execution resources are gone.
                    if (this._disposing)
                    {
                        this.CleanupComponentResources();
                    }
                }
                finally
                {
                    // _running is cleared last, in a finally, so IsRunning stays true until all
                    // cleanup has been attempted.
                    this._running = false;
                    if (this.LogServiceEvents)
                    {
                        _logger.Info("Service " + this.GetServiceInfo() + " was completely stopped");
                    }
                }
            }
        }

        /// <summary>
        /// Opaque method - will be used for implementers to have a chance to process something before resides in <see cref="OnExecuteAsync(CancellationToken)"/>.
        /// </summary>
        protected virtual Task InternalStartExecuteAsync(CancellationToken ct)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Opaque method - will be used for implementers to have a chance to process something after <see cref="OnExecuteAsync(CancellationToken)"/> is completed.
        /// </summary>
        protected virtual Task InternalEndExecuteAsync()
        {
            return Task.CompletedTask;
        }

        protected internal virtual void SetCanceled()
        {
            this._cts?.Cancel();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            // This method should prevent reentrant code
            if (this.IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                if (this.LogServiceEvents)
                {
                    _logger.Info("Disposing service " + this.GetServiceInfo());
                }

                // the cts is available and not cancelled: ExecuteAsync is running,
                // so cancel it and let the cleanup be executed at the end of ExecuteAsync
                if (this._cts is { IsCancellationRequested: false })
                {
                    this._disposing = true;
                    this.SetCanceled();
                    return;
                }

                // either cts is not available or has been cancelled

                // since ExecuteAsync is not running anymore, just cleanup right away
                if (!this.IsRunning)
                {
                    this.CleanupComponentResources();
                }
            }
        }

        /// <summary>
        /// Initialize per-execution resources
        /// </summary>
        protected virtual void CreateExecutionResources()
        {
            this._cts = new CancellationTokenSource();
        }

        protected virtual void CleanupExecutionResources()
        {
            this._cts?.Dispose();
            this._cts = null;
        }

        /// <summary>
        /// Cleanup component resources
        /// </summary>
        protected void CleanupComponentResources()
        {
            try
            {
                this.OnCleanup();
            }
            catch (Exception ex)
            {
                _logger.Exception(ex, this.GetServiceInfo() + ".CleanupComponentResources error");
            }
            finally
            {
                // IsDisposed is set even when OnCleanup throws, so a later Dispose returns
                // straight away.
                this._disposing = false;
                this.IsDisposed = true;
            }
        }

        protected virtual void OnCleanup()
        {
            this._syncSemaphore.Dispose();
        }

        protected void ThrowIfDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(this.GetServiceInfo());
            }
        }

        protected virtual string GetServiceInfo() => this.ServiceName;
    }
}
