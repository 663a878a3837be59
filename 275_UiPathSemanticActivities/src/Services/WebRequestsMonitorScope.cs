/*
 * Ties browser web-request monitoring to one node for the life of the object, so it fits a using
 * block. The constructor starts monitoring and keeps the node only if starting succeeded, and
 * Dispose stops monitoring only in that case. WaitForRequests blocks until in-flight requests
 * settle or the token is cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Services
{
    internal class WebRequestsMonitorScope : IDisposable
    {
        private readonly IDriverBrowserService _driverBrowserService;
        private readonly IUiNodeX _nodeX;
        private const int WEB_MONITOR_DEBOUNCE_TIMER_MS = 100;
        private const int DEBOUNCE_ON_WEBREQUEST_CHECK_MS = 50;

        public WebRequestsMonitorScope(IDriverBrowserService driverBrowserService, IUiNodeX nodeX)
        {
            _driverBrowserService = driverBrowserService;
            // A null _nodeX marks monitoring as unsupported; every check then reports no requests
            // in flight.
            if (_driverBrowserService.StartWebRequestMonitoring(nodeX))
                _nodeX = nodeX;
        }

        public bool IsMonitoringSupported => _nodeX != null;

        public bool HasAnyWebRequestsInFlight()
        {
            if (!IsMonitoringSupported)
                return false;
            return _driverBrowserService.HasAnyWebRequestsInFlight(_nodeX);
        }

        public async Task WaitForRequests(CancellationToken token, int delayBetweenChecksInMs = -1)
        {
            // Always waits 50 ms before the first check. A cancelled token makes any of these
            // delays throw TaskCanceledException.
            await Task.Delay(DEBOUNCE_ON_WEBREQUEST_CHECK_MS, token);

            if (!HasAnyWebRequestsInFlight())
                return;

            // With the default -1, the loop checks every 100 ms. It exits only when two checks 50
            // ms apart both find no requests.
            var delay = delayBetweenChecksInMs < 0 ? WEB_MONITOR_DEBOUNCE_TIMER_MS : delayBetweenChecksInMs;
            while (!token.IsCancellationRequested)
            {
                await Task.Delay(delay, token);
                if (token.IsCancellationRequested)
                    break;
                if (!HasAnyWebRequestsInFlight())
                {
                    await Task.Delay(DEBOUNCE_ON_WEBREQUEST_CHECK_MS, token);
                    if (!HasAnyWebRequestsInFlight() || token.IsCancellationRequested)
                        break;
                }
            }
        }

        public void Dispose()
        {
            if (!IsMonitoringSupported)
                return;

            _driverBrowserService.StopWebRequestMonitoring(_nodeX);
        }
    }
}
