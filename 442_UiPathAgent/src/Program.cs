using System;
using System.Threading;
using System.Windows.Threading;

namespace UiPath.Agent
{
    public static class Program
    {
        /// <summary>
        /// The application exists before the bootstrapper (its error filter needs
        /// Application.Current), and the bootstrapper has connected to the robot service before
        /// the application starts (App.OnStartup reads its status).
        /// </summary>
        [STAThread]
        public static int Main()
        {
            var app = new App();
            app.InitializeComponent();
            // The bootstrapper's proxy takes the current context's scheduler: the application's dispatcher.
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(app.Dispatcher));
            new AgentAppBootstrapper().Execute().Wait();
            return app.Run();
        }
    }
}
