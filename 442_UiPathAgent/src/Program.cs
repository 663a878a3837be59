using System;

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
            new AgentAppBootstrapper().Execute().Wait();
            return app.Run();
        }
    }
}
