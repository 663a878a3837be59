/*
 * RunAsync starts a CoreIpc service host that serves IRobotExecutorProxyTcpServer from the given
 * provider, with IRemoteExecutorProxyCallback callbacks. Clear stops that server and disposes the
 * host, and does nothing unless RunAsync ran first.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.CoreIpc;
using UiPath.CoreIpc.Tcp;
using UiPath.Executor.Debugger.Client.Tcp.Services;

namespace UiPath.RemoteDebugging.Agent.Tcp;

public class TcpAgent
{
    private ServiceHost _tcpServiceHost;
    private ServiceProvider _serviceProvider;

    public Task RunAsync(int port, ServiceProvider serviceProvider)
    {
        // IPAddress.Any listens on every IPv4 interface.
        var endPoint = new IPEndPoint(IPAddress.Any, port);
        Trace.TraceInformation($"Setting up TCP Agent at {endPoint}");
        _tcpServiceHost = new ServiceHostBuilder(serviceProvider)
                          .UseTcp(new TcpSettings(endPoint) { RequestTimeout = TimeSpan.FromSeconds(60) })
                          .AddEndpoint<IRobotExecutorProxyTcpServer, IRemoteExecutorProxyCallback>()
                          .Build();
        _serviceProvider = serviceProvider;
        return _tcpServiceHost.RunAsync();
    }

    public void Clear()
    {
        if (_tcpServiceHost != null)
        {
            try
            {
                // Wait returns false if StopAsync hasn't finished within 3000 seconds, and that
                // bool is what gets logged. A faulted stop lands in the catch, and the host is
                // still disposed.
                var result = _serviceProvider
                             .GetRequiredService<IRobotExecutorProxyTcpServer>()
                             .StopAsync()
                             .Wait(TimeSpan.FromSeconds(3000));

                Trace.TraceInformation($"Terminated job with result: {result}");
            }
            catch (Exception e)
            {
                Trace.TraceWarning($"Unable to terminate job {e}");
            }

            _tcpServiceHost.Dispose();
            // Nulling the host makes later Clear calls no-ops.
            _tcpServiceHost = null;
        }
    }
}
