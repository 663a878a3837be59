using System;
using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Topshelf;
using UiPath.CoreIpc;
using UiPath.Service.Api;
using UiPath.Service.Core;
using UiPath.Shared;

namespace UiPath.Service.Host
{
    /// <summary>
    /// The robot's Windows service: holds the robot service's host from the service's start to its
    /// stop. A failed start is traced and reported to the service host as false.
    /// </summary>
    public class RobotNTService : ServiceControl
    {
        private IHost _host;

        public bool Start(HostControl hostControl)
        {
            try
            {
                _host = new HostBuilder()
                    .ConfigureServices(services => services.AddFrameworkRobotServices()
                        .AddNamedPipe(Communication.RobotServicesPipe(), host => host
                            .AddExecutorEndpoint()
                            .AddAttendedServiceEndpoint()
                            .AddSettingsEndpoint()))
                    .Build();
                // The robot service's own stop (a single job's end, a termination signal) ends the service's run.
                _host.Services.GetRequiredService<IHostApplicationLifetime>().ApplicationStopping.Register(() => hostControl?.Stop());
                _host.StartAsync().GetAwaiter().GetResult();
                Trace.TraceInformation($"{ServiceBootstrapper.RobotServiceName} started");
                return true;
            }
            catch (Exception ex)
            {
                ex.Trace($"{nameof(RobotNTService)}.{nameof(Start)}");
                return false;
            }
        }

        /// <summary>
        /// Stop and shutdown may both come: the second finds nothing left to stop.
        /// </summary>
        public bool Stop(HostControl hostControl)
        {
            var host = _host;
            _host = null;
            try
            {
                host?.StopAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                ex.Trace($"{nameof(RobotNTService)}.{nameof(Stop)}");
            }
            host?.Dispose();
            Trace.TraceInformation($"{ServiceBootstrapper.RobotServiceName} stopped");
            return true;
        }
    }
}
