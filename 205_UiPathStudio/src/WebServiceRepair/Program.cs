/*
 * Runs a command-line helper process that hosts an IPC server for repairing a project's generated
 * web service assemblies. Main blocks on MainAsync, which sets up logging, parses the command-line
 * options and, only when parsing succeeds, calls Run. Run builds the service locator, registers
 * the services, sets the cultures and then awaits the IPC server on the endpoint given in the
 * options.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;
using CommandLine;
using UiPath.Studio.WebServiceRepair.Configuration;
using UiPath.Studio.WebServiceRepair.Shared.CLI;
using UiPath.Studio.WebServiceRepair.Shared.Services;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.App.Logging;

namespace UiPath.Studio.WebServiceRepair
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                // Wait() wraps any failure in an AggregateException, which the catch below traces
                // and then flushes the log.
                MainAsync(args).Wait();
            }
            catch (Exception arg)
            {
                Trace.TraceError(arg.ToString());
                LogManager.Flush();
            }
        }
    
        public static async Task MainAsync(string[] args)
        {
            StudioLogManager.Initialize(typeof(Program).Assembly.GetName().Name);

            // Stays null when parsing fails, so nothing runs and the process ends.
            CliOptions optionsArg = null;

            Parser.Default.ParseArguments<CliOptions>(args)
                .WithParsed(o => { optionsArg = o; });
            if (optionsArg != null)
            {
                await Run(optionsArg);
            }
        }
    
        private static async Task Run(CliOptions o)
        {
            IServiceLocator sl = ServiceLocator.New();
            ServiceRegistry.Register(sl);
            // New threads format with the invariant culture; the UI culture changes only when a
            // culture option is given.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            if (!string.IsNullOrEmpty(o.Culture))
            {
                CultureInfo.CurrentUICulture = new CultureInfo(o.Culture);
            }

            // Main stays blocked until the server task completes.
            await sl.ResolveType<IIpcServer>()
                .RunServer(WebServiceRepairIpcFactory.FormatEndpoint(o.Endpoint));
        }
    }
}
