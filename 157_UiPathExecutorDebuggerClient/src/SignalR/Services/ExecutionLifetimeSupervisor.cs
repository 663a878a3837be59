/*
 * Stops an execution through the supplied callback when the peer stays inactive. Each
 * ResetTimerAsync call restarts a one-shot timer, and if it elapses the callback receives the
 * exception recorded by the latest reset. A timeout of zero or less disables the timer, after
 * which any reset invokes the callback at once instead of waiting. Failures from the callback are
 * traced and not propagated.
 */
using System;
using System.Timers;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Shared;

namespace UiPath.Executor.Debugger.Client.SignalR.Services
{
    public class ExecutionLifetimeSupervisor : IDisposable
    {
        /// <summary>
        /// Defaults to ten seconds; zero means disabled, which is the value StopTimer sets.
        /// </summary>
        private int _peerInactiveTimeoutMilliseconds = 10000;
        protected Exception _triggeringException;

        private Timer _peerInactiveTimeoutTimer;

        private readonly Func<Exception, Task> _stopAsync;

        public ExecutionLifetimeSupervisor(Func<Exception, Task> stopAsync)
        {
            _stopAsync = stopAsync;
            // AutoReset is false, so the timer fires once per reset and must be restarted by the
            // next reset.
            _peerInactiveTimeoutTimer = new Timer
            {
                AutoReset = false
            };
        }

        public bool IsTimerEnabled => _peerInactiveTimeoutMilliseconds > 0;

        public void StopTimer()
        {
            _peerInactiveTimeoutMilliseconds = 0;
            ClearTimer();
        }

        public Task ResetTimerAsync(int timeoutMilliseconds, string triggeringError)
        {
            _peerInactiveTimeoutMilliseconds = timeoutMilliseconds;
            // A non-positive timeout disables supervision, so the call below stops execution
            // immediately.
            if(_peerInactiveTimeoutMilliseconds <= 0)
            {
                StopTimer();
            }
            return ResetTimerAsync(new CommunicationException(triggeringError));
        }

        public Task ResetTimerAsync(string triggeringError) =>
            ResetTimerAsync(new CommunicationException(triggeringError));

        public async Task ResetTimerAsync(Exception triggeringException)
        {
            if(!IsTimerEnabled)
            {
                _triggeringException = triggeringException;
                await ExecuteStopAsync();
                return;
            }

            // ClearTimer nulls _triggeringException, so the new exception must be stored after it.
            // Unsubscribing before subscribing keeps exactly one Elapsed handler attached.
            ClearTimer();
            _triggeringException = triggeringException;
            _peerInactiveTimeoutTimer.Interval = _peerInactiveTimeoutMilliseconds;
            _peerInactiveTimeoutTimer.Elapsed += PeerInactiveTimeoutTimer_Elapsed;
            _peerInactiveTimeoutTimer.Start();
        }

        /// <summary>
        /// Declared async void because timer events cannot be awaited; ExecuteStopAsync catches
        /// everything, so no exception escapes here.
        /// </summary>
        protected virtual async void PeerInactiveTimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            await ExecuteStopAsync();
        }

        protected async Task ExecuteStopAsync()
        {
            try
            {
                await _stopAsync.Invoke(_triggeringException);
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A null timer means Dispose already ran, so repeated calls are ignored.
            if(!disposing || _peerInactiveTimeoutTimer == null) return;

            ClearTimer();

            _peerInactiveTimeoutTimer?.Dispose();
            _peerInactiveTimeoutTimer = null;
        }

        #endregion

        #region Private Methods

        private void ClearTimer()
        {
            _triggeringException = null;
            _peerInactiveTimeoutTimer.Elapsed -= PeerInactiveTimeoutTimer_Elapsed;
            _peerInactiveTimeoutTimer.Stop();
        }

        #endregion
    }
}
