/*
 * Debounces an asynchronous action: repeated calls within the delay collapse into one run that
 * uses the last parameter. All callers in that burst share one task, which completes when the run
 * finishes or faults if the run throws. A semaphore guards the pending parameter and task between
 * callers and the timer callback, and it stays held while the action runs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.Business.Helpers
{
    internal class ActionDebouncerAsync<TParam>
    {
        /// <summary>
        /// Shared by all calls in the current burst; null between bursts.
        /// </summary>
        private TaskCompletionSource<bool> _runningActionTask;

        public const int ActionMillisecondsDelay = 200;
        private System.Timers.Timer _startActionTimer;
        private Func<TParam, Task> _action;
        private readonly SemaphoreSlim _syncUpdateOperations = new SemaphoreSlim(1);
        private TParam _latestActionParam;

        public ActionDebouncerAsync(Func<TParam, Task> action, int refreshMillisecondsDelay = ActionMillisecondsDelay)
        {
            _action = action;
            _startActionTimer = new System.Timers.Timer(refreshMillisecondsDelay);
            // One-shot timer: it fires once after each restart instead of repeating.
            _startActionTimer.AutoReset = false;
            _startActionTimer.Elapsed += OnActionTimerElapsed;
        }

        public Task CallAction(TParam param = default(TParam))
        {
            try
            {
                // This wait blocks synchronously, so a caller is held up while a run is in
                // progress.
                _syncUpdateOperations.Wait();
                _latestActionParam = param;
                if (_runningActionTask == null)
                {
                    _runningActionTask = new TaskCompletionSource<bool>();
                }

                // Restarting pushes the run back. With the 200 ms default, calls at 0, 100 and 250
                // ms cause one run at 450 ms with the third call's parameter, and all three calls
                // get the same task.
                _startActionTimer.Stop();
                _startActionTimer.Start();

                return _runningActionTask.Task;
            }
            finally
            {
                _syncUpdateOperations.Release();
            }
        }

        private async void OnActionTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                await _syncUpdateOperations.WaitAsync();
                await _action(_latestActionParam);
                _latestActionParam = default(TParam);
                _runningActionTask.SetResult(true);
                // Clearing the task makes the next call start a new burst with a fresh task.
                _runningActionTask = null;
            }
            catch (Exception ex)
            {
                // If the action throws, the pending task is faulted with the error and cleared, so
                // later calls start a fresh burst with a new task.
                ex.Trace("ActionDebouncerAsync");
                _runningActionTask?.TrySetException(ex);
                _runningActionTask = null;
            }
            finally
            {
                _syncUpdateOperations.Release();
            }
        }
    }

    internal class ActionDebouncerAsync : ActionDebouncerAsync<object>
    {
        public ActionDebouncerAsync(Func<object, Task> action, int refreshMillisecondsDelay = ActionMillisecondsDelay) : base(action, refreshMillisecondsDelay)
        {
        }
    }
}
