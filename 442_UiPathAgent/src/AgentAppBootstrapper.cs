/*
 * Starts the agent app. The constructor hooks a dispatcher exception handler. OnStartup builds the
 * settings proxy, the robot IPC proxy and the status model, and publishes them as static
 * properties for the rest of the app. If any of those steps throws, it shows a connection error
 * and stops with exit code -1. When a second instance starts, it signals the main window's
 * activation event before the base handling runs.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Shell;
using UiPath.Agent.Properties;
using UiPath.Robot.Core;
using UiPath.Service.Api;
using UiPath.Shared;

namespace UiPath.Agent
{
    public class AgentAppBootstrapper : WinAppBootstrapper
    {
        /// <summary>
        /// Assigned in OnStartup in the order SettingsProxy, RobotProxy, RobotInfo.
        /// </summary>
        public static RobotStatusInfo RobotInfo { get; private set; }
        public static IRobotProxy RobotProxy { get; private set; }
        public static ISettingsOperations SettingsProxy { get; private set; }

        public AgentAppBootstrapper() : base("RobotAgentKey")
        {
            InstallDispatcherExceptionFilter();
        }

        protected override void OnStartup()
        {
            try
            {
                SettingsProxy = SettingsProxyFactory.Create();
                // Callbacks from the service are scheduled on the synchronization context current
                // at startup. RobotInfo subscribes to this proxy, so the proxy has to exist first.
                RobotProxy = new RobotProxy(TaskScheduler.FromCurrentSynchronizationContext());
                RobotInfo = new RobotStatusInfo(RobotProxy);
            }
            catch (Exception e)
            {
                ExceptionMethods.Trace(e);
                MessageBox.Show(Resources.AgentCannotConnect, Resources.AgentTrayTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                StopApplicationExecution(-1);
            }
        }

        protected override void OnSecondInstanceStarting()
        {
            Views.MainWindow.AgentActivationEvent.Set();
            base.OnSecondInstanceStarting();
        }

        private static void InstallDispatcherExceptionFilter()
        {
            // Captured by the handler, so only the first unhandled exception shows a message box;
            // every later one is still marked handled and traced.
            var shown = false;
            Application.Current.Dispatcher.UnhandledException += (_, e) =>
            {
                e.Handled = true;
                Trace.TraceError($"DispatcherUnhandledException: {e.Exception}");
                if (shown) return;
                shown = true;
                // The box is shown from a thread-pool task, so the modal dialog does not hold the
                // dispatcher thread.
                Task.Run(() =>
                    MessageBox.Show(Resources.AgentInternalErrorMessage, Resources.AgentTrayTitle, MessageBoxButton.OK, MessageBoxImage.Error));
            };
        }
    }
}
