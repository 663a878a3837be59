/*
 * Starts the process: parses arguments once into a lazily created shared manager, hooks assembly
 * resolution in integrated mode, then allows one instance per operation mode using a named mutex.
 * A second launch forwards its arguments to the running instance and returns; the first creates
 * App, starts listening for forwarded requests and runs it. The mutex stays owned until Run
 * returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Services;
using UiPath.ClipboardAI.Services.CommandLine;
using UiPath.Semantic.Activities.Services;

namespace UiPath.ClipboardAI
{
    internal static class AppBootstrap
    {
        private static ICommandLineManager s_commandLineManager;

        /// <summary>
        /// Lazy and not thread-safe; App reads this same instance.
        /// </summary>
        public static ICommandLineManager CommandLineManager => s_commandLineManager ??= new CommandLineManager();

        public static void Bootstrap(string[] args)
        {
            // Parses the command line
            CommandLineManager.Parse(args);
            if (CommandLineManager.Data.OperationMode == OperationMode.Integrated)
            {
                // Attached before App is created so later loads can use the integrated assembly
                // list.
                AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
            }

            BootstrapInternal(args);
        }

        private static void BootstrapInternal(string[] args)
        {
            // Ensures that only one instance of the app per mode is running
            var appName = $"UiPath.ClipboardAI.{CommandLineManager.Data.OperationMode}.exe";
            // Name includes the mode, so instances in different modes can run side by side; the
            // using keeps ownership until app.Run returns.
            using var mutex = new Mutex(true, appName, out var isNewInstance);
            if (!isNewInstance)
            {
                // Blocks until the running instance has been handed the arguments.
                SingleInstanceHelper.ShowRunningInstance(args).Wait();
                return;
            }

            // Initializes OSCultureInfo early to avoid an exception on app startup
            _ = OSCultureInfo.Instance;

            var app = new App();
            app.InitializeComponent();

            // Start the single instance helper in listen mode
            SingleInstanceHelper.EnterListenMode(app);
            app.Run();
        }

        /// <summary>
        /// Assembly resolve event handler. Tries to load the dll from the integrated assemblies.
        /// </summary>
        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            return ResolveAssemblyInternal(args);
        }

        private static Assembly ResolveAssemblyInternal(ResolveEventArgs args)
        {
            return TryGetDllName(args, out var name) && TryGetFromIntegratedAssemblies(name, out var assembly)
                ? assembly
                : null;
        }

        private static bool TryGetDllName(ResolveEventArgs args, out string name)
        {
            string[] splittedAssemblyFullName = args.Name.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            name = string.Empty;
            if (splittedAssemblyFullName.Length > 0)
            {
                name = splittedAssemblyFullName[0] + ".dll";
            }

            // An empty or whitespace-only simple name yields false, so resolution returns null.
            return !string.IsNullOrWhiteSpace(name);
        }

        private static bool TryGetFromIntegratedAssemblies(string dllName, out Assembly assembly)
        {
            // Matches only after a path separator, case-insensitively: "C:\lib\Foo.Bar.dll"
            // matches "Foo.Bar.dll" but "C:\lib\XFoo.Bar.dll" does not; the first match wins, and
            // no match passes null.
            return TryLoadAssemblyFromPath(CommandLineManager.Data.IntegratedAssemblies.FirstOrDefault(e => e.EndsWith("\\" + dllName, StringComparison.OrdinalIgnoreCase) || e.EndsWith("/" + dllName, StringComparison.OrdinalIgnoreCase)), out assembly);
        }

        private static bool TryLoadAssemblyFromPath(string path, out Assembly assembly)
        {
            assembly = null;

            try
            {
                // Null path or missing file returns false, so the runtime's normal load failure
                // proceeds.
                if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
                {
                    return false;
                }

                // Any load error is swallowed and reported as false.
                assembly = Assembly.LoadFrom(path);
                return true;
            }
            catch { return false; }
        }
    }
}
