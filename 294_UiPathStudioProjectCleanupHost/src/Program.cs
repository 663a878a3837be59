/*
 * Entry point of the cleanup host process. It parses the command line, registers services for the
 * chosen expression language and sets the cultures. If a database endpoint was given it connects
 * to the database server, then it runs the IPC server on the given endpoint. Any exception is
 * traced and the logs flushed instead of letting it escape Main.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;
using CommandLine;
using UiPath.Studio.App.Logging;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.ProjectCleanup.Host
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            try
            {
                await MainAsync(args);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                // Flushing here writes out buffered log entries before the process ends after the
                // failure.
                LogManager.Flush();
            }
        }

        public static async Task MainAsync(string[] args)
        {
            // Logging is set up under the assembly's own name before any other work, so parse and
            // run errors can be logged.
            StudioLogManager.Initialize(typeof(Program).Assembly.GetName().Name);
            ProjectCleanupCliOptions options = null;
            // When parsing fails, WithParsed's callback never runs, options stays null and the
            // process exits without starting a server.
            Parser.Default.ParseArguments<ProjectCleanupCliOptions>(args)
                .WithParsed(o => options = o);
            if (options != null)
            {
                await Run(options);
            }
        }

        private static async Task Run(ProjectCleanupCliOptions options)
        {
            var serviceLocator = UiPath.Studio.App.ServiceLocator.ServiceLocator.New();
            // Registration must come before any resolve; the expression language decides which
            // expression compiler is registered.
            ServiceRegistry.Register(serviceLocator, options.ExpressionLanguage);

            // Threads created from now on format with the invariant culture, while the UI culture
            // follows the one passed in by the launching side.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;

            if (!string.IsNullOrEmpty(options.Culture))
            {
                CultureInfo.CurrentUICulture = new CultureInfo(options.Culture);
            }

            var dataBaseServerConnectionTask = serviceLocator.ResolveType<IEstablishDataBaseConnectionService>();

            // Without a database endpoint the host skips the connection and still serves IPC.
            if (!string.IsNullOrEmpty(options.DatabaseEndpoint))
            {
                await dataBaseServerConnectionTask.Connect(options);
            }

            var ipcServer = serviceLocator.ResolveType<IIpcServer>();

            // Awaiting the server keeps Run, and so the process, alive for as long as the server
            // runs.
            await ipcServer.RunServer(options.Endpoint);
        }
    }
}
