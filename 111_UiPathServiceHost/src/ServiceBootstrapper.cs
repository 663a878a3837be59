/*
 * Runs a Windows service through Topshelf. The constructor hands a name to the base bootstrapper
 * and builds a Topshelf host around RobotNTService. Main then calls the base Execute, discards its
 * value, and blocks on the host's Run.
 */
using System;
using System.Diagnostics;
using Topshelf;
using UiPath.Robot.Core;
using UiPath.Shared;

namespace UiPath.Service.Host
{
    public class ServiceBootstrapper : AppBootstrapper
    {
        /// <summary>
        /// Set by InitTopShelf in the constructor, so it exists before Main calls Run.
        /// </summary>
        Topshelf.Host _topShelfHost;

        public const string RobotServiceName = "UiRobotSvc";

        public ServiceBootstrapper() : base("UiPathServiceHost")
        {
            InitTopShelf();
        }

        public static void Main(string[] args)
        {
            var ServiceHost = new ServiceBootstrapper();
            _ = ServiceHost.Execute();
            ServiceHost._topShelfHost.Run();
        }

        void InitTopShelf()
        {
            Trace.WriteLine("TopShelf Init Action");
            _topShelfHost = HostFactory.New(x =>
            {
                x.Service<RobotNTService>(sc =>
                {
                    sc.ConstructUsing(() => new RobotNTService());
                    sc.WhenStarted((s, hostControl) => s.Start(hostControl));
                    sc.WhenStopped((s, hostControl) => s.Stop(hostControl));
                    // Shutdown reuses the stop path. Its callback returns nothing, so Stop's
                    // result is dropped.
                    sc.WhenShutdown((s, hostControl) =>
                    {
                        Trace.WriteLine("On TopShelf Shutdown");
                        _ = s.Stop(hostControl);
                    });
                });

                x.SetDescription("UiPath Robot Service");
                x.SetDisplayName("UiPath Robot");
                x.SetServiceName(RobotServiceName);

                x.RunAsLocalSystem();
                x.StartAutomaticallyDelayed();

                // Without this, Topshelf would not deliver system shutdown to the WhenShutdown
                // callback above.
                x.EnableShutdown();

                // Host exceptions go to the Trace extension with a null argument.
                x.OnException(ex => ex.Trace(null));
            });

        }


    }
}
