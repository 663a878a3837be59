/*
 * Topshelf service wrapper that starts and stops the HTTP listener and logs any failure.
 */
using System;
using Topshelf;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.BrowserInvocation.PortDiscoveryService.WindowsService
{
    public class PortDiscoveryService : ServiceControl
    {
        private readonly IHttpListener _listener;
        public PortDiscoveryService(IHttpListener httpListener)
        {
            _listener = httpListener;
        }
        public bool Start(HostControl hostControl)
        {
            try
            {
                _listener.Start();
                Log.Information<PortDiscoveryService>(nameof(PortDiscoveryService) + " started successfully");
            }
            catch (Exception ex)
            {
                Log.Error<PortDiscoveryService>(ex, "");
                // Returning false tells Topshelf that the service failed to start.
                return false;
            }
            return true;
        }

        public bool Stop(HostControl hostControl)
        {
            try
            {
                _listener.Stop();
            }
            catch (Exception ex)
            {
                Log.Error<PortDiscoveryService>(ex, "");
            }
            Log.Trace<PortDiscoveryService>(nameof(PortDiscoveryService) + " stopped successfully");
            // Stop always reports success, even when stopping the listener throws, so the host can
            // still shut down.
            return true;
        }
    }
}
