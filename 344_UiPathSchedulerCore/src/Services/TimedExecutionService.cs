/*
 * Runs a callback in a loop on top of the BaseRunnableService execution cycle. After an optional
 * initial delay it calls OnExecuteCallbackAsync, then waits until the period ends or
 * TriggerExecute fires, and repeats until the token is cancelled. Each run creates a new wait
 * event together with its cancellation source and disposes it when the run is cleaned up.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.Threading;

namespace UiPath.Scheduler.Core.Services
{
    /// <summary>
    /// Specialized service for handling timed execution for servicing tasks.
    /// </summary>
    public abstract class TimedExecutionService : BaseRunnableService
    {
        private readonly TimeSpan _dueTime;
        private readonly TimeSpan _period;

        private AsyncAutoResetEvent _waitEvent;

        protected abstract Task OnExecuteCallbackAsync(CancellationToken ct);

        public TimedExecutionService(TimeSpan dueTime, TimeSpan period)
        {
            this._dueTime = dueTime;
            this._period = period;
        }

        /// <summary>
        /// The due time is zero here, so the first callback runs as soon as execution starts. For
        /// example, a period of 30s gives a callback at start, then one about 30s after each
        /// callback finishes.
        /// </summary>
        public TimedExecutionService(TimeSpan period)
            : this(dueTime: TimeSpan.Zero, period)
        {
        }

        /// <summary>
        /// Force trigger execution.
        /// </summary>
        public void TriggerExecute()
        {
            ThrowIfDisposed();

            // The null-conditional is needed because the event exists only after a run has created
            // its execution resources.
            this._waitEvent?.Set();
        }

        protected override async Task OnExecuteAsync(CancellationToken ct)
        {
            // A due time of zero or less skips the initial delay. If the delay does not report
            // completion, the run ends without calling the callback.
            if (this._dueTime.TotalMilliseconds > 0
                && !await Task.Delay(this._dueTime, ct).TryCompleteAsync(ct))
            {
                return;
            }

            while (!ct.IsCancellationRequested)
            {
                // push work to running tasks
                await this.OnExecuteCallbackAsync(ct).TryInvokeAsync(ct)
                    .LogErrorIfFailed(_logger, this.GetServiceInfo() + ".OnExecuteCallbackAsync has completed with failure");

                // wait for the next period or a forced trigger
                await this._waitEvent.WaitAsync(this.GetNextExecutionPeriod(), ct).TryInvokeAsync(ct);
            }
        }

        /// <summary>
        /// This is read before every wait, so an override can change the interval on each
        /// iteration.
        /// </summary>
        protected virtual TimeSpan GetNextExecutionPeriod()
        {
            return this._period;
        }

        protected override void CreateExecutionResources()
        {
            base.CreateExecutionResources();

            // The event starts unsignaled, so the first wait lasts a full period unless
            // TriggerExecute is called.
            this._waitEvent = new AsyncAutoResetEvent(false);
        }

        protected override void CleanupExecutionResources()
        {
            base.CleanupExecutionResources();
            this._waitEvent.Dispose();
        }
    }
}
