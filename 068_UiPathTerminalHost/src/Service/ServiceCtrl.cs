/*
 * Hosts the ITerminalService endpoint with its ITerminalCallback over a named pipe named from the
 * current process ID. It also creates a named mutex from that same ID. Start fills the two static
 * fields and Stop releases them. Stop still works if Start failed or never ran, because it checks
 * each field for null.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Threading;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;
using UiPath.Terminal.Helpers;
using UiPath.Terminal.Service;

namespace UiPath.Terminal.Host.Service
{
    class ServiceCtrl
    {
        private static ServiceHost s_service;
        private static Mutex s_mutexSync;

        public static void Start()
        {
            Log.Instance.Trace("UiPath.Terminal.Host.Service starting service");

            try
            {
                var currentProcessId = Process.GetCurrentProcess().Id;
                var hostEndpout = ServiceConfig.GetServiceHostEndpointName(currentProcessId);

                // Only the current user can connect, and requests time out after
                // ServiceConfig.WcfReceiveTimeout.
                s_service = new ServiceHostBuilder(IpcHelpers.ConfigureServices())
                            .UseNamedPipes(new NamedPipeSettings(hostEndpout)
                            {
                                RequestTimeout = ServiceConfig.WcfReceiveTimeout,
                                AccessControl = security => security.AllowCurrentUser()
                            })
                            .AddEndpoint<ITerminalService, ITerminalCallback>()
                            .Build();

                // RunAsync isn't awaited, so Start returns while the host keeps listening.
                s_service.RunAsync();

                // The mutex is created without initial ownership, and only after the host has been
                // built and started.
                s_mutexSync = new Mutex(false, ServiceConfig.GetSyncMutexName(currentProcessId));
            }
            catch (Exception e)
            {
                // The error is logged and swallowed, so either field may stay null.
                Log.Instance.Error("UiPath.Terminal.Host.Service error starting service: {0}", e.ToString());
                return;
            }
        }

        public static void Stop()
        {
            Log.Instance.Trace("UiPath.Terminal.Host.Service stopping service");
            s_service?.Dispose();
            s_mutexSync?.Close();
        }
    }
}
