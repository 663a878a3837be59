/*
 * Starts and stops the named-pipe IPC host for one client process id. Start opens an endpoint
 * whose address derives from the id, then creates a named mutex from the same id. Stop disposes
 * both, and skips either one if Start never set it.
 */
using System;
using System.IO.Pipes;
using System.Threading;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;
using UiPath.CVLocalServer.Core;

namespace UiPath.CVLocalServer.Host;

internal static class ServiceCtrl
{
    private static ServiceHost? s_serviceHost;
    private static Mutex? s_sMutexSync;

    public static void Start(Guid processId)
    {
        s_serviceHost = CreateServiceHost(ServiceConfig.GetServiceHostEndPointAddress(typeof(IHostService), processId));
        // Not awaited: the host keeps running in the background while Start returns.
        s_serviceHost.RunAsync();

        // Created without initial ownership; it is closed in Stop.
        s_sMutexSync = new Mutex(false, ServiceConfig.GetSyncMutexName(processId));
    }

    private static ServiceHost CreateServiceHost(string endPointAddress)
    {
        var serviceHostBuilder = new ServiceHostBuilder(IpcHelpers.ConfigureServices());

        var settings = new NamedPipeSettings(endPointAddress);

        settings.RequestTimeout = TimeSpan.FromSeconds(2);

        settings.AccessControl = (PipeSecurity pipeSecurity) =>
        {
            pipeSecurity.AllowCurrentUser();
        };

        return serviceHostBuilder
                  .UseNamedPipes(settings)
                  .AddEndpoint<IHostService>()
                  .ValidateAndBuild();
    }

    public static void Stop()
    {
        s_serviceHost?.Dispose();
        s_sMutexSync?.Close();
    }
}
