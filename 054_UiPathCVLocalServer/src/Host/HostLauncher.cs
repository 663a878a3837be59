using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using UiPath.CVLocalServer.Shared;
using Timer = System.Threading.Timer;

namespace UiPath.CVLocalServer.Host;

public static class HostLauncher
{
    //Initialize the Idle Timer and its interval check. Timer runs per s_idleIntervalCheck.
    private static readonly TimeSpan s_idleIntervalCheck = TimeSpan.FromSeconds(10);
    private static Timer? s_idleTimer;

    //Entry point, but receives parameters instead of taking Env Args.
    public static void Launch(params string[] args)
    {
        try
        {
            // args[0] is never read; args[1] must be the process id GUID.
            Trace.TraceInformation("Starting CV Host. Args: " + string.Join(",", args));

            //Processing Parameters to extract Process ID and additional paths.
            if (!Guid.TryParse(args[1], out var processId))
                throw new InvalidOperationException($"Expected process id to be passed in as a parameter");

            List<string> additionalPaths = new();

            // Every argument after the process id is treated as an extra probing folder, kept in
            // the order given.
            for (int i = 2; i < args.Length; i++)
            {
                additionalPaths.Add(args[i]);
            }

            //Initialize the assembly resolver with the loaded assembly folders and the additional paths.
            List<Assembly> currentAssemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToList();
            List<string> dependencyPaths = new();
            foreach (var a in currentAssemblies)
            {
                // Only assemblies with an absolute file location contribute a folder; in-memory
                // ones have an empty Location and are skipped.
                if (Uri.TryCreate(a.Location, UriKind.Absolute, out var uri))
                {
                    dependencyPaths.Add(Path.GetDirectoryName(uri.LocalPath)!);
                }
            }

            // The working directory is probed last, after loaded-assembly folders and caller
            // paths.
            additionalPaths.Add(Directory.GetCurrentDirectory() );

            // Duplicates are removed only from the loaded-assembly folders, not from the caller
            // paths.
            dependencyPaths = dependencyPaths.Distinct().ToList();
            AssemblyResolver.Init(dependencyPaths.Concat(additionalPaths).ToArray());

            //Start Idle Timer
            s_idleTimer = new Timer(IdleTimer, null, TimeSpan.Zero, s_idleIntervalCheck);

            //Handle Application exit
            Application.ApplicationExit += Application_ApplicationExit;

            //Start Host Service
            ServiceCtrl.Start(processId);

            //Run the Application    
            Application.Run();
        }
        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());
            throw;
        }
    }

    //Exits the Application if the Host Service is idle.
    private static void IdleTimer(object? o)
    {
        // Runs on a thread-pool thread every ten seconds; Application.Exit then raises
        // ApplicationExit on the UI side.
        if(HostServiceWithRefContext.IsIdle())
        {
            Application.Exit();
        }
    }

    //Ends the Idle Timer and the Host Service instances.
    private static void Application_ApplicationExit(object sender, EventArgs e)
    {
        // The timer and service are released here, so a second exit finds the handler already
        // unhooked.
        s_idleTimer!.Dispose();
        s_idleTimer = null;
        Application.ApplicationExit -= Application_ApplicationExit;
        ServiceCtrl.Stop();
    }
}
