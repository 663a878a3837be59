/*
 * Starts the terminal host process. It gathers directories from the arguments and from the folders
 * of assemblies already loaded, passes them to AssemblyResolver, starts the named-pipe service
 * through ServiceCtrl, then runs a Windows Forms message loop with no form. A timer asks
 * HostService whether the host is idle and ends the process when it is. The ApplicationExit
 * handler stops the service. Dependency paths are set up before the service starts.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using UiPath.Terminal.Helpers;
using UiPath.Terminal.Host.Service;

namespace UiPath.Terminal.Host.Common
{
    public class HostLauncher
    {
        static System.Threading.Timer s_idleTimer = null;
        static readonly TimeSpan s_idleIntervalCheck = TimeSpan.FromSeconds(30 /* 30 sec */);

        public static void Launch(params string[] args)
        {
            System.Diagnostics.Trace.Listeners.Add(new NLogTraceListener());
            Log.Instance.Trace("Terminal HostLauncher.Launch start");

            // With no arguments the process exits with code 1 before any service is started.
            if (args.Length == 0)
            {
                Log.Instance.Error("No assemby locations passed as arguments passed to UiPath.Terminal.Host. Exiting...");
                Environment.Exit(1);
            }

            List<string> paths = new List<string>();
            foreach (var item in args)
            {
                paths.Add(item);
            }

            List<Assembly> assemblies =
                AppDomain
                    .CurrentDomain
                    .GetAssemblies()
                    .Where(a => !a.IsDynamic)
                    .ToList();

            List<string> uniqueLibrariesPath = new List<string>();

            foreach (var item in assemblies)
            {
                // Locations that don't parse as absolute URIs are skipped. LocalPath turns a file
                // URI into a file-system path, and only its directory is kept.
                if (Uri.TryCreate(item.Location, UriKind.Absolute, out Uri uri))
                {
                    uniqueLibrariesPath.Add(Path.GetDirectoryName(uri.LocalPath));
                }
            }

            uniqueLibrariesPath.AddRange(paths);
            // Duplicates are dropped and the rest sorted in descending string order, so "C:\a\lib"
            // comes before its parent "C:\a".
            uniqueLibrariesPath = uniqueLibrariesPath
                .Distinct()
                .OrderByDescending(p => p)
                .ToList();

            Log.Instance.Trace("Dependency list: {0}", string.Join(";", uniqueLibrariesPath));
            AssemblyResolver.Init(uniqueLibrariesPath
                .Concat(uniqueLibrariesPath)
                .ToArray());

            Application.ApplicationExit += new EventHandler(Application_ApplicationExit);
            Log.Instance.Trace("UiPath.Terminal.Host.Program starting service");
            ServiceCtrl.Start();

            // The first check runs 30 seconds after start and then every 30 seconds on a
            // thread-pool thread. The static field keeps the timer referenced.
            s_idleTimer = new System.Threading.Timer(IdleTimer, null, s_idleIntervalCheck, s_idleIntervalCheck);
            // Blocks on a message loop until the application exits, which raises ApplicationExit.
            Application.Run();
        }

        static void Application_ApplicationExit(object sender, EventArgs e)
        {
            // Unsubscribing first means the handler stops the service only once.
            Application.ApplicationExit -= Application_ApplicationExit;
            ServiceCtrl.Stop();
        }

        static void IdleTimer(object o)
        {
            if (Service.HostService.IsIdle())
            {
                Environment.Exit(1);
            }
        }
    }
}
