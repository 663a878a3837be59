/*
 * Notification asking to start a process, carrying the package id and version, the process name
 * and the credentials; its constructor sets the type to StartProcess.
 */
using UiPath.Core.Enums;

namespace UiPath.Core.Model.Notifications
{
    public class StartProcessNotification : ProcessExecutionNotification
    {
        public string PackageId { get; set; }

        public string PackageVersion { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string ProcessName { get; set; }

        public StartProcessNotification()
        {
            NotificationType = NotificationType.StartProcess;
        }
    }
}
