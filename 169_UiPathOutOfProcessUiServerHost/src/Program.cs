using System;
using System.Windows;

namespace UiPath.OutOfProcessUi.ServerHost
{
    internal static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            var arguments = Environment.GetCommandLineArgs();
            // Four entries means the executable path plus parent process id, package folders and
            // working folder.
            if (arguments != null && arguments.Length == 4)
            {
                //usual path, as we pass arguments to this process at startup
                MemoryMappedCtrl.Start(arguments[1], arguments[2], arguments[3]);
            }
            else
            {
                //in design interactive mode, we invoke this functionality as a method on IInvokeProcess instance
                //that method instatiates a class, takes a starting method and invokes that from the client side.
                System.Windows.Forms.Application.ApplicationExit += Application_ApplicationExit;
                // Runs a message loop with no form, keeping the process alive so clients can call
                // IInvokeProcess.
                System.Windows.Forms.Application.Run();
            }
        }
        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            System.Windows.Forms.Application.ApplicationExit -= Application_ApplicationExit;
        }
    }
}
