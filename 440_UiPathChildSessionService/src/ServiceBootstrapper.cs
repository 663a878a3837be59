/*
 * Runs a process that serves the child-session service over a named pipe, but only when a client
 * has already created a named mutex. Startup checks that the mutex exists, then blocks on the host
 * until it stops, exiting with -1 on a failure.
 */
using System;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Nito.AsyncEx.Synchronous;
using UiPath.ChildSession.Client;
using UiPath.CoreIpc;
using UiPath.Robot.Core;
using UiPath.Service.Api;
using ExceptionMethods = UiPath.Shared.ExceptionMethods;

namespace UiPath.ChildSession.Service
{
    public class ServiceBootstrapper : AppBootstrapper
    {
        /// <summary>
        /// Built once per bootstrapper, so the single service instance is shared by every pipe
        /// connection.
        /// </summary>
        private readonly IHost _host = new HostBuilder().ConfigureServices(services =>
        {
            services.AddSingleton<IChildSessionService, ChildSessionService>().AddNamedPipe(
                Communication.RobotChildSessionServicesPipe(), host =>
                {
                    host.AddEndpoint<IChildSessionService>();
                });
        }).Build();

        public ServiceBootstrapper() : base("UiPathChildSessionService")
        {
        }

        public static void Main(string[] args)
        {
            new ServiceBootstrapper().Execute();
        }

        protected override void OnStartup()
        {
            // Only checks that the mutex exists; it is never acquired.
            if (!Mutex.TryOpenExisting(ChildSessionClient.AllowChildSessionServiceStarted, MutexRights.Synchronize, out var mutex))
            {
                Trace.TraceError("Child session service is not initiated by client");
                Environment.Exit(-1); 
            }
            mutex.Dispose();
            
            try
            {
                // Blocks until the host shuts down, rethrowing the original exception rather than
                // an AggregateException.
                _host.RunAsync().WaitAndUnwrapException();
            }
            catch (Exception ex)
            {
                ExceptionMethods.Trace(ex);
                Environment.Exit(-1);
            }
            
            // Reached only after a normal shutdown, because both failure paths exit first.
            _host.Dispose();
        }
    }
}
