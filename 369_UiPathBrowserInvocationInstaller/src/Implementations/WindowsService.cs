/*
 * Installs and removes a Windows service, but only for machine-wide installs; community installs
 * skip both steps. Install runs the service-host executable through cmd.exe with "install
 * --delayed", polls until the service appears, then starts it. Uninstall stops the service if it
 * is running and removes it by name through ServiceInstaller. Update is uninstall followed by
 * install.
 */
using System;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Diagnostics;
using System.Linq;

using UiPath.BrowserInvocation.Installer.Utilities;

namespace UiPath.BrowserInvocation.Installer.Implementations
{
    public class WindowsService : CustomActionsBase
    {
        private readonly string commandPrompt = "cmd.exe";
        /// <summary>
        /// {0} is the full service-host path, quoted so spaces in the install folder don't split
        /// it.
        /// </summary>
        private readonly string installCommandFormat = "/C \"{0}\" install --delayed";

        public override void OnInstall(string installationPath, bool isCommunityInstallation)
            => Safe(() =>
            {
                // "C:\App" and "C:\App\" both give "C:\App\<SubFolder>\<service host exe>".
                var listenerPath = installationPath.EndsWith(@"\") ? installationPath + Constants.SubFolder + @"\" + Constants.GlobalListenerName : installationPath + @"\" + Constants.SubFolder + @"\" + Constants.GlobalListenerName;
                if (!isCommunityInstallation)
                {
                    Process installProcess = new Process
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            WindowStyle = ProcessWindowStyle.Hidden,
                            FileName = commandPrompt,
                            Arguments = string.Format(installCommandFormat, listenerPath)
                        }
                    };

                    // Start does not wait for the command to finish; WaitForServiceCreation covers
                    // the time until the service is registered.
                    installProcess.Start();
                    WaitForServiceCreation(Constants.PortDiscoveryServiceName);
                    StartService(Constants.PortDiscoveryServiceName);
                }
            });

        public override void OnUninstall(string installationPath, bool isCommunityInstallation)
        {
            if (!isCommunityInstallation)
            {
                Safe(() =>
                {
                    UnInstallService(Constants.PortDiscoveryServiceName);
                });
            }
        }

        public override void OnUpdate(string installationPath, bool isCommunityInstallation)
        {
            OnUninstall(installationPath, isCommunityInstallation);
            OnInstall(installationPath, isCommunityInstallation);
        }

        private void StartService(string serviceName)
        {
            var windowsService = GetWindowsService(serviceName);
            // Starts only a service that exists and is not already running.
            if (windowsService is not null && windowsService.Status != ServiceControllerStatus.Running)
            {
                windowsService.Start();
            }
        }

        private void StopService(string serviceName)
        {
            var windowsService = GetWindowsService(serviceName);
            // Issues a stop only when the service exists and is running.
            if (windowsService is not null && windowsService.Status == ServiceControllerStatus.Running)
            {
                windowsService.Stop();
            }
        }

        /// <summary>
        /// Polls the full service list in a tight loop for up to 7 seconds and returns silently on
        /// timeout; StartService then finds no service and does nothing.
        /// </summary>
        private void WaitForServiceCreation(string serviceName)
        {
            var sw = new Stopwatch();
            sw.Start();

            while (sw.Elapsed < TimeSpan.FromSeconds(7))
            {
                var windowsService = GetWindowsService(serviceName);
                if (windowsService is not null)
                {
                    break;
                }
            }

            sw.Stop();
        }

        private void UnInstallService(string serviceName)
        {
            StopService(serviceName);

            using var serviceInstaller = new ServiceInstaller();
            serviceInstaller.Context = new InstallContext();
            // The service is identified only by ServiceName; Uninstall then removes it after
            // StopService has asked it to stop.
            serviceInstaller.ServiceName = serviceName;
            serviceInstaller.Uninstall(null);
        }

        /// <summary>
        /// Exact, case-sensitive match on the service key name, not the display name; null when
        /// nothing matches.
        /// </summary>
        private ServiceController? GetWindowsService(string serviceName) => ServiceController.GetServices().FirstOrDefault(s => string.Equals(s.ServiceName, serviceName));
    }
}
