/*
 * Parses the command line for a remote debugging agent and runs one of two modes: "enable" starts
 * a TCP agent that listens on a port guarded by a password, and "robot" either runs a packager job
 * or decodes job arguments into SignalR debug options and starts a SignalR agent. Main sets up
 * tracing, builds the root command from both subcommands and returns the chosen handler's result
 * as the exit code. Each handler minimizes the window, sets up console tracing, builds a service
 * provider through ServiceRegistry and configures some of its services before starting the agent.
 * The TCP agent is kept in a static field so the Ctrl+C handler can clear it.
 */
using System;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.RemoteDebugging.Agent.Common;
using UiPath.RemoteDebugging.Agent.Services;
using UiPath.RemoteDebugging.Agent.SignalR;
using UiPath.RemoteDebugging.Agent.Tcp;
using UiPath.RemoteDebugging.Agent.Tcp.Services;
using UiPath.Shared;

[assembly: CLSCompliant(false)]
namespace UiPath.RemoteDebugging.Agent
{
    /// <summary>
    /// Provides entry point methods for launching the UiPath Studio TCP agent.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Starts the application.
        /// </summary>
        public static async Task<int> Main(string[] args)
        {
            try
            {
                ConfigureLogging();

                var rootCommand = new RootCommand
                {
                    CreateTcpSubcommand(),
                    CreateSignalrSubcommand()
                };

                // Invoke parses args and runs the matching subcommand handler, whose int result
                // becomes the process exit code, for example the packager's result code or 0 after
                // the SignalR agent returns.
                return rootCommand.Invoke(args);
            }
            catch (Exception e)
            {
                Console.WriteLine($"Could not start agent: {e}");
                return -1;
            }
        }

        // signalr callback
        private static async Task HandleSignalrAgentCommand(SignalrDebugOptions debugOptions)
        {
            try
            {
                // Passing false means console tracing for the SignalR agent depends only on the
                // UIPATH_AGENT_CONSOLE_TRACE variable.
                ConfigureConsoleLogging(false);
                ValidateSignalrArgs(debugOptions);
                MinimizeHelper.Minimize();
                var services = ServiceRegistry.RegisterServices(AgentType.SignalR, debugOptions).Services;
                // The master job id is set only when the resolved provider is the concrete
                // AgentAccessTokenProvider; other implementations are left as they are.
                if (services.GetRequiredService<IAccessTokenProvider>() is AgentAccessTokenProvider provider)
                {
                    provider.SetMasterJobId(debugOptions.MasterJobId);
                }

                // The Studio Web services are configured only when those options are present. The
                // `as` casts yield null for any other implementation, and the null-conditional
                // calls then skip that setup without an error.
                if (debugOptions.StudioWebOptions != null)
                {
                    services.GetRequiredService<IStudioWebAccessTokenProvider>().SetMasterJobId(debugOptions.MasterJobId);
                    var downloadService = services.GetRequiredService<IStudioWebDownloadService>() as StudioWebDownloadService;
                    downloadService?.Setup(debugOptions.StudioWebOptions, debugOptions.Culture);

                    var setupService = services.GetRequiredService<IProjectSetupService>() as StudioWebProjectSetupService;
                    setupService?.SetFeeds(debugOptions.StudioWebOptions.Feeds);
                }

                // All service configuration above finishes before the agent is started.
                await StartSignalrAgent(debugOptions, services);
            }
            catch (Exception e)
            {
                Trace.TraceError($"Couldn't start SignalR agent: {e}");
                // The error is traced and then rethrown so the failure still reaches the command
                // invocation.
                throw;
            }
        }

        private static void ValidateSignalrArgs(SignalrDebugOptions debugOptions)
        {
            // Validation runs before the window is minimized or services are built, so incomplete
            // options fail before any agent state exists.
            if (string.IsNullOrEmpty(debugOptions.SessionId))
            {
                throw new ArgumentNullException("Signalr agent missing session id");
            }

            // A null list and an empty list are both rejected.
            if (debugOptions.SupportedProtocolVersions == null || !debugOptions.SupportedProtocolVersions.Any())
            {
                throw new ArgumentNullException("Signalr agent missing protocol versions");
            }
        }

        // TCP
        private static async Task HandleTcpAgentCommand(int port, string password, bool verbose)
        {
            try
            {
                // The Ctrl+C hook is registered before the server runs, so OnManualExit can fire
                // while _tcpAgent is still null.
                MinimizeHelper.Minimize();
                ConfigureConsoleLogging(verbose);
                ConfigureManualApplicationExit();
                await RunTcpServer(port, password);
            }
            catch (Exception e)
            {
                Trace.TraceError($"Couldn't start TCP agent: {e}");
                throw;
            }
        }

        /// <summary>
        /// The handler leaves e.Cancel at false, so the process still terminates after OnManualExit
        /// returns.
        /// </summary>
        private static void ConfigureManualApplicationExit() => Console.CancelKeyPress += OnManualExit;

        private static ServiceProvider ConfigureTcpServices(string password)
        {
            // The TCP registry receives no options. The password is stored on the settings service
            // before RunTcpServer resolves the agent.
            var services = ServiceRegistry.RegisterServices(AgentType.Tcp, null).Services;
            var tcpSettingsService = services.GetRequiredService<ITcpSettingsService>();
            tcpSettingsService.Password = password;
            return services;
        }

        private static async Task StartSignalrAgent(
            SignalrDebugOptions debugOptions, ServiceProvider services)
        {
            Trace.TraceInformation("SignalR Agent starting...");
            await services.GetRequiredService<SignalrAgent>().StartAsync(debugOptions);
            Trace.TraceInformation("SignalR Agent stopping...");
        }

        private static async Task RunTcpServer(int port, string password)
        {
            Console.WriteLine($"Robot on machine {Dns.GetHostName()} is waiting for remote debugging instructions on port {port}.");
            Console.WriteLine("Press Ctrl+C to exit...");
            Trace.TraceInformation("Agent online and waiting for commands.");

            var services = ConfigureTcpServices(password);
            // The agent is kept in a static field so OnManualExit can reach it.
            _tcpAgent = services.GetRequiredService<TcpAgent>();
            await _tcpAgent.RunAsync(port, services);
        }

        private static TcpAgent _tcpAgent;
        private static void OnManualExit(object sender, ConsoleCancelEventArgs e)
        {
            // The null-conditional call covers a Ctrl+C that arrives before the agent has been
            // resolved.
            _tcpAgent?.Clear();
            Console.WriteLine("Server stopped");
            Trace.TraceInformation("Server stopped manually.");
        }

        private static void ConfigureLogging()
        {
            TraceUtils.Initialize();
        }

        private static bool IsConsoleTracingEnabled()
        {
            var env = Environment.GetEnvironmentVariable("UIPATH_AGENT_CONSOLE_TRACE");
            if (string.IsNullOrEmpty(env))
            {
                return false;
            }

            // Only the value "1" after trimming turns tracing on: " 1 " enables it, while "true"
            // or "yes" do not.
            return env.Trim().Equals("1", StringComparison.OrdinalIgnoreCase);
        }

        internal static void ConfigureConsoleLogging(bool verbose)
        {
            // The environment variable can only force console tracing on; it never turns off a
            // requested verbose flag.
            if (IsConsoleTracingEnabled())
            {
                verbose = true;
            }

            if (verbose)
            {
                // Each call adds another console listener to the shared Trace listeners.
                Trace.Listeners.Add(new ConsoleTraceListener());
            }
        }

        // signalr
        internal static Command CreateSignalrSubcommand()
        {
            // Defines the "robot" subcommand. folderId defaults to 0 when it is omitted.
            var command = new Command("robot")
            {
                // no public description. Internal only
                new Option<string>("--jobArgs", "Settings dictionary. must contain session id"),
                new Option<Guid>("--jobId", "The JobId coming from StartSession"),
                new Option<long>("--folderId", () => 0, "The folder id coming from StartSession"),
            };

            command.Handler = CommandHandler.Create<string, Guid, long>(async (jobArgs, jobId, folderId) =>
            {
                // Job arguments that carry a packager command start the packaging job; its result
                // code is the exit code.
                var packagerHandler = UiPath.RemoteAgent.Packager.Services.PackagerCommandHandler.Create(jobArgs, jobId);
                // A null handler means jobArgs did not carry a packager command, so the code falls
                // through to the SignalR path.
                if (packagerHandler != null)
                {
                    return await packagerHandler.ExecuteAsync();
                }

                // Otherwise jobArgs is base64-encoded JSON of the debug options. The --jobId value
                // overwrites any MasterJobId that was in that JSON.
                var debugOptions = JsonParser.DeserializeFromBase64<SignalrDebugOptions>(jobArgs);
                debugOptions.MasterJobId = jobId;
                await HandleSignalrAgentCommand(debugOptions);
                // Returns 0 once the SignalR agent has finished; startup failures are rethrown
                // from HandleSignalrAgentCommand instead.
                return 0;
            });
            return command;
        }

        internal static Command CreateTcpSubcommand()
        {
            // If omitted, the port is 8573 and the password is empty. --verbose is a flag that
            // binds to a bool.
            var command = new Command("enable")
            {
                new Option<int>("--port", () => 8573, "The port on which the agent listens for connections."),
                new Option<string>("--password", () => string.Empty, "The password to be used by Studio to connect to the agent."),
                new Option("--verbose", "Prints extra logging information to console.")
            };

            // Binding matches the handler parameters port, password and verbose to the options by
            // name.
            command.Handler = CommandHandler.Create<int, string, bool>(HandleTcpAgentCommand);
            return command;
        }
    }
}
