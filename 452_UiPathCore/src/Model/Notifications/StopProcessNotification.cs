/*
 * Notification asking to stop a process using the given StopStrategy; its constructor sets the
 * type to StopProcess.
 */
using UiPath.Core.Enums;

namespace UiPath.Core.Model.Notifications
{
    public class StopProcessNotification : ProcessExecutionNotification
    {
        public StopStrategy StopStrategy { get; set; }

        public StopProcessNotification()
        {
            NotificationType = NotificationType.StopProcess;
        }
    }
}
