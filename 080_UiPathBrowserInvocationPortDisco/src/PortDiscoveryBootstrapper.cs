/*
 * Entry point that hosts the port discovery listener as a Windows service through Topshelf. The
 * constructor builds one HTTP listener bound to the loopback address. Main then hands that
 * listener to the service wrapper while it configures the host, and runs the host.
 */
using System;
using System.Configuration;
using Topshelf;
using Topshelf.HostConfigurators;
using Topshelf.Runtime;
using UiPath.BrowserInvocation.PortDiscoveryService.WindowsService;
using UiPath.BrowserInvocation.Shared.Impl;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.BrowserInvocation.PortDiscoveryService
{
    public class PortDiscoveryBootstrapper
    {
        private Host _topShelfHost;
        private readonly IHttpListener _httpListener;
        public PortDiscoveryBootstrapper()
        {
            var httpListenerUrl = ConfigurationManager.AppSettings["ListenerPort"];
            _httpListener = new PortDiscoveryListener($"http://127.0.0.1:{httpListenerUrl}", new RequestDispatcher());
        }
        public static void Main()
        {
            var portDiscoveryBootstrapper = new PortDiscoveryBootstrapper();
            // Topshelf calls this callback while it configures the host, before Run starts the
            // service.
            portDiscoveryBootstrapper._topShelfHost = HostFactory.New((x) =>
            {
                Log.Information<PortDiscoveryBootstrapper>("TopShelf Init Action");
                portDiscoveryBootstrapper.InitHost(x);
            });
            // Run blocks until the service stops, then returns an exit code, which is logged.
            var runResponse = portDiscoveryBootstrapper._topShelfHost.Run();
            Log.Information<PortDiscoveryBootstrapper>($"Run response {runResponse}");

        }
        public void InitHost(HostConfigurator host)
        {
            host.Service<WindowsService.PortDiscoveryService>(sc =>
            {
                // Every service instance gets the same listener built in the constructor.
                sc.ConstructUsing(() => new WindowsService.PortDiscoveryService(_httpListener));
                sc.WhenStarted((s, hostControl) => s.Start(hostControl));
                sc.WhenStopped((s, hostControl) => s.Stop(hostControl));
                // A machine shutdown goes through the same Stop path as a normal stop.
                sc.WhenShutdown((s, hostControl) =>
                {
                    Log.Information<PortDiscoveryBootstrapper>("On TopShelf Shutdown");
                    s.Stop(hostControl);
                });
            });
            //Setup Account that window service use to run.  
            host.SetDescription("UiPath Robot JS Add-on Service");
            host.SetDisplayName("UiPath RobotJS Service");
            host.SetServiceName("UiPath RobotJS Service");
            host.RunAsLocalService();
            host.StartAutomaticallyDelayed();
            host.EnableShutdown();
            // Unhandled exceptions are logged, and the host does not end the process because of
            // them.
            host.UnhandledExceptionPolicy = UnhandledExceptionPolicyCode.LogErrorOnly;
            host.OnException(ex => { Log.Error<PortDiscoveryBootstrapper>(ex, ""); });
        }
    }
}
