#if WINDOWS
extern alias ChildSession;
#endif
using System;
#if WINDOWS
using System.Windows.Forms;
#endif
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Nito.AsyncEx;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;
using UiPath.Oidc;
using UiPath.Robot.Api;
using UiPath.Service.Api;
using UiPath.Robot.Core;
using UiPath.Service.Core;
using UiPath.Service.Settings;
using UiPath.Shared.Configuration;
using UiPath.Shared;
#if WINDOWS
using ChildSession::UiPath.ChildSession.Client;
#endif
using UiPath.Shared.Threading;

namespace UiPath.Service.UserHost
{
    public static class UserRobotServices
    {
        /// <summary>
        /// With the service installed, robot services live in that service and are reached through
        /// a pipe proxy; otherwise this process hosts them itself.
        /// </summary>
        public static IServiceCollection AddUserHostServices(this IServiceCollection services)
        {
            if (MachineConfiguration.IsServiceInstalled)
                AddProxyServices();
            else
                AddRobotServices();
            return AddPublicRobotService(services)
                .AddSingleton<UserOperations>()
                .AddSingleton<IUserOperations>(s => s.GetRequiredService<UserOperations>())
                .AddSingleton<IInteractiveConnectFlow, InteractiveConnectFlow>()
                .AddSingleton<IStudioOperations, StudioOperations>()
                .AddHostedSingleton<IAgentOperations, AgentOperations>()
                .AddSingleton<IAssistantTelemetryOperations, AssistantTelemetryOperations>()
#if WINDOWS
                .AddSingleton<WindowsFormsApplicationHost>()
                .AddChildSessionClient()
#endif
                .AddHostedSingleton<AttendedServiceProxy>()
                .AddSingleton<ProjectCache>()
                .AddNamedPipe(Communication.UserServicesPipe(),
                    host => host
                        .AddPublicRobotEndpoint()
                        .AddSettingsEndpoint()
                        .AddEndpoint<IStudioOperations, IStudioEvents>()
                        .AddEndpoint<IAgentOperations, IAgentEvents>()
                        .AddEndpoint<IAssistantTelemetryOperations>()
                        .AddEndpoint<IUserOperations, IUserOperationsCallback>()
                        .AddEndpoint<IInteractiveConnectFlow, IUserOperationsCallback>()
                        .AddOidcEndpoint(Communication.UserServicesPipeName)
                );

            void AddRobotServices() => services.AddFrameworkRobotServices()
                .AddNamedPipe(Communication.RobotServicesPipe(),
                    host =>
                    {
                        host.AddExecutorEndpoint();
                        host.AddAttendedServiceEndpoint();
                    });
            void AddProxyServices()
            {
                // The proxy host traces only warnings and above.
                TraceUtils.SetTraceFilter(System.Diagnostics.SourceLevels.Warning);

                // Registers the scheduler of a dedicated async-context thread as a singleton for
                // consumers needing a single-threaded scheduler.
                services.AddSingleton(new AsyncContextThread().Factory.Scheduler)
                    .AddSingleton(_ => IpcHelpers.CreateProxy<ISettingsOperations>(Communication.RobotServicesPipe(), b => b.OnConnecting(Communication.RobotServicesPipeMustExist)));
            }
        }

        public static IServiceCollection AddPublicRobotService(this IServiceCollection services) => services.AddSingleton<IRobotOperations, PublicRobotOperations>();

        public static ServiceHostBuilder AddPublicRobotEndpoint(this ServiceHostBuilder host) => host.AddEndpoint<IRobotOperations, IRobotEvents>();

#if WINDOWS
        private static IServiceCollection AddChildSessionClient(this IServiceCollection services)
            => services.AddSingleton<IChildSessionClient>(s => new ChildSessionClient(s.GetRequiredService<WindowsFormsApplicationHost>().Scheduler));
#endif
    }

#if WINDOWS
    /// <summary>
    /// Runs a background STA message-loop thread and exposes a scheduler that queues work onto it.
    /// </summary>
    public class WindowsFormsApplicationHost : IDisposable
    {
        private readonly Thread _thread;

        public TaskScheduler Scheduler { get; private set; }

        public WindowsFormsApplicationHost()
        {
            try
            {
                // This throws once any window exists in the process, so failure is traced and
                // construction continues.
                Application.SetCompatibleTextRenderingDefault(false);
            }
            catch (Exception e)
            {
                e.Trace(nameof(WindowsFormsApplicationHost));
            }

            using var schedulerInitialized = new ManualResetEvent(false);
            _thread = new Thread(() =>
            {
                // triggers the creation of the WindowsFormsSynchronizationContext
                new Control().Dispose();
                // Must run after the control is created, or there would be no Windows Forms
                // context to capture.
                Scheduler = TaskScheduler.FromCurrentSynchronizationContext();
                schedulerInitialized.Set();
                Application.Run();
            });

            _thread.SetApartmentState(ApartmentState.STA);
            _thread.IsBackground = true;
            _thread.Start();
            // Blocks the constructor until Scheduler is set, so callers never see it null.
            schedulerInitialized.WaitOne();
        }

        public void Dispose()
        {
            if (Scheduler != null)
            {
                // ExitThread must run on the loop thread itself to end Application.Run; Join would
                // otherwise wait forever.
                Scheduler.Run(Application.ExitThread);
            }
            _thread.Join();
        }
    }
#endif
}
