/*
 * Starts a host process: it checks the arguments, begins a ten-second idle check, opens the
 * service and runs a message loop until exit. When the service reports itself idle, the timer
 * exits the loop, and the exit handler disposes the timer and stops the service.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using NLog;
using UiPath.Vision.Host.Service;

namespace UiPath.Vision.Host.Shared
{
    public class HostLauncher
    {
        private static readonly TimeSpan s_idleIntervalCheck = TimeSpan.FromSeconds(10);
        private static System.Threading.Timer s_idleTimer;

        public static void Launch(Type hostImplementationType, params string[] args)
        {
            try
            {
                LogManager.GetCurrentClassLogger().Info("Starting Vision Host. Args: " + string.Join(",", args));

                // Hosting implementation type
                if (hostImplementationType == null)
                {
                    throw new ArgumentNullException("hostImplementationType");
                }

                // Exactly two arguments are required, and only the second is read, as the GUID
                // that names the endpoint and the mutex.
                if (args.Length != 2 || !Guid.TryParse(args[1], out var processId))
                {
                    throw new InvalidOperationException("Expected process id to be passed in as a parameter");
                }

                // A due time of zero makes the first idle check run at once, but IsIdle stays
                // false until a minute has passed.
                s_idleTimer = new System.Threading.Timer(IdleTimer, null, TimeSpan.Zero, s_idleIntervalCheck);
                Application.ApplicationExit += Application_ApplicationExit;
                ServiceCtrl.Start(hostImplementationType, processId);
                // Blocks here until Application.Exit ends the loop; any startup error is logged as
                // fatal and rethrown.
                Application.Run();
            }
            catch (Exception exception)
            {
                LogManager.GetCurrentClassLogger().Fatal(exception, "Fatal error during host startup");
                throw;
            }
        }

        private static void IdleTimer(object o)
        {
            if (HostServiceWithRefContext.IsIdle())
            {
                Application.Exit();
            }
        }

        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            s_idleTimer.Dispose();
            s_idleTimer = null;
            Application.ApplicationExit -= Application_ApplicationExit;
            ServiceCtrl.Stop();
        }
    }
}
