/*
 * Holds an edit lock on one web project at a time through the Studio Web client service and renews
 * it on a one-shot timer. It raises LockChanged only when the locked state, the error message or
 * the lock name differs from the last reported result. TryEnterAsync attaches a project and stamps
 * it with this instance's key. RefreshAsync fetches the lock and schedules the next fetch.
 * TryExitAsync releases the lock and detaches the project.
 */
using System.Timers;
using UiPath.Shared;
using UiPath.Shared.Events;
using UiPath.Studio.WebProjects.Models;

namespace UiPath.Studio.WebProjects.Services
{
    internal class WebProjectLockMonitor : IWebProjectLockMonitor, IDisposable
    {
        private const int MinRefreshIntervalInMilliseconds = 10000;
        private WebProject _webProject;
        private WebProjectLockEventArgs _previousLockArgs;
        private readonly string _lockKey;
        private readonly Timer _refreshTimer;
        private readonly IStudioWebClientService _studioWebClientService;

        public WebProjectLockMonitor(IStudioWebClientService studioWebClientService)
        {
            _studioWebClientService = studioWebClientService;
            // One key per monitor instance, written onto every project it enters.
            _lockKey = Guid.NewGuid().ToString();
            // Without auto-reset, each tick fires once; RefreshAsync schedules the next one only
            // after its fetch finishes, so fetches do not pile up.
            _refreshTimer = new Timer
            {
                AutoReset = false,
                Interval = MinRefreshIntervalInMilliseconds,
            };
            _refreshTimer.Elapsed += RefreshTimer_Elapsed;
        }

        public event EventHandler<WebProjectLockEventArgs> LockChanged;

        public bool IsEnabled => _webProject is not null;

        public async Task<WebProjectLockEventArgs> TryEnterAsync(WebProject webProject, bool forced = false)
        {
            // Clearing the previous result makes the first result for the new project always raise
            // LockChanged.
            _refreshTimer.Stop();
            _previousLockArgs = null;
            _webProject = webProject;
            _webProject.LockKey = _lockKey;
            return await RefreshAsync(forced);
        }

        public async Task<WebProjectLockEventArgs> RefreshAsync(bool forced = false)
        {
            var lockArgs = new WebProjectLockEventArgs(_webProject?.LocalProjectPath);
            if (!IsEnabled)
            {
                return lockArgs;
            }

            try
            {
                lockArgs.ProjectLock = await _studioWebClientService.GetProjectLockAsync(_webProject, forced);
                _refreshTimer.Interval = CalculateRefreshInterval(lockArgs.ProjectLock);
                _refreshTimer.Start();
            }
            catch (Exception e)
            {
                e.Trace();
                lockArgs.Exception = e;
                // A failed fetch is retried after the minimum interval of 10 seconds.
                _refreshTimer.Interval = MinRefreshIntervalInMilliseconds;
                _refreshTimer.Start();
            }

            OnLockChanged(lockArgs);
            return lockArgs;
        }

        public async Task<WebProjectLockEventArgs> TryExitAsync()
        {
            var lockArgs = new WebProjectLockEventArgs(_webProject?.LocalProjectPath);
            if (!IsEnabled)
            {
                return lockArgs;
            }

            try
            {
                await _studioWebClientService.ReleaseProjectLockAsync(_webProject);
            }
            catch (Exception e)
            {
                e.Trace();
                lockArgs.Exception = e;
            }

            // The timer stops and the project is detached even when the release failed; the error
            // is still reported through the event.
            _refreshTimer.Stop();
            _webProject = null;
            OnLockChanged(lockArgs);
            return lockArgs;
        }

        private void OnLockChanged(WebProjectLockEventArgs lockArgs)
        {
            if (HasLockChanged(lockArgs))
            {
                _previousLockArgs = lockArgs;
                LockChanged?.SafeInvoke(this, lockArgs);
            }
        }

        /// <summary>
        /// RefreshAsync catches fetch errors itself, so this async void handler mostly awaits a
        /// call that does not throw.
        /// </summary>
        private async void RefreshTimer_Elapsed(object sender, ElapsedEventArgs e) => await RefreshAsync();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _refreshTimer.Stop();
                _refreshTimer.Dispose();
            }
        }

        /// <summary>
        /// Example: two successive results that are both locked, both free of errors and share the
        /// same lock name raise nothing; if the lock name changes, the event fires.
        /// </summary>
        private bool HasLockChanged(WebProjectLockEventArgs lockArgs)
        {
            if (_previousLockArgs == null)
            {
                return true;
            }

            if (lockArgs.IsLocked != _previousLockArgs.IsLocked)
            {
                return true;
            }

            if (lockArgs.Exception?.Message != _previousLockArgs.Exception?.Message)
            {
                return true;
            }

            if (lockArgs.ProjectLock?.LockName != _previousLockArgs.ProjectLock?.LockName)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Example: a lock expiring in 60 s gives 40,000 ms. One expiring in 9 s gives 6,000 ms,
        /// raised to 10,000. An already expired lock gives a negative value, also raised to 10,000.
        /// </summary>
        internal static double CalculateRefreshInterval(ProjectLockDto projectLock)
        {
            // Use 2/3 of the remaining time until lock expiration, calculated from the received lock
            var expirationTimeSpan = (projectLock.LockExpirationDate - DateTime.UtcNow);
            return Math.Max(MinRefreshIntervalInMilliseconds, expirationTimeSpan.TotalMilliseconds * 4 / 6);
        }
    }
}
