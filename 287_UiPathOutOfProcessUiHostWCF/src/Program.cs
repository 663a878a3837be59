/*
 * Chooses the mode from the command line: when the fourth argument equals
 * ServiceConfig.MemoryMappedDefaultName the process serves one memory-mapped request and returns;
 * otherwise it hosts the WCF service and runs a Windows Forms message loop until exit.
 */
using System;
using UiPath.OutOfProcessUi.Common;
using Application = System.Windows.Forms.Application;

namespace UiPath.OutOfProcessUi.Host.WCF
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            string[] argum = Environment.GetCommandLineArgs();
            if (argum != null && argum.Length > 3)
            {
                if (argum[3] == ServiceConfig.MemoryMappedDefaultName)
                {
                    MemoryMappedCtrl.Start(argum);
                    return;
                }
            }

            Application.ApplicationExit += Application_ApplicationExit;

            ServiceCtrl.Start();

            Application.Run();
        }

        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            // Unsubscribes first so the service is stopped only once.
            Application.ApplicationExit -= Application_ApplicationExit;
            ServiceCtrl.Stop();
        }
    }
}
