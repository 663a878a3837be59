/*
 * Fixed names the installer actions share. They cover the subfolder joined onto the install path,
 * the executable and process names, the scheduled task's name and description, the protocol
 * registry key and the service name.
 */
namespace UiPath.BrowserInvocation.Installer.Utilities
{
    public static class Constants
    {
        public static string SubFolder => "Robot JS Add-on";

        public static string ProtocolHandlerExe => "UiPath.RobotWebAccess.exe";

        public static string TaskName => "UiPath RobotJS";

        public static string TaskDescription => "Starts UiPath RobotJS UserHost to enable browser access of UiPath Robots.";

        /// <summary>
        /// Killed on uninstall alongside ListenerName, so processes under the older name stop too.
        /// </summary>
        public static string OldListenerName => "UiPath.BrowserInvocation.RobotAPI.Listener";

        /// <summary>
        /// Relative path, opened under the current-user or local-machine hive.
        /// </summary>
        public static string ProtocolHandlerRegistryKey => @"Software\Classes\UiPath-Web";

        public static string PortDiscoveryServiceName => "UiPath RobotJS Service";

        public static string OldPortDiscoveryServiceName => "UiPath Robot WebAccess";

        public static string UiPath => "UiPath";

        /// <summary>
        /// Process name without the extension, as GetProcessesByName expects; ListenerExe is the
        /// file the task runs.
        /// </summary>
        public static string ListenerName => "UiPath.RobotJS.UserHost";

        public static string ListenerExe => "UiPath.RobotJS.UserHost.exe";

        public static string GlobalListenerName => "UiPath.RobotJS.ServiceHost.exe";
    }
}
