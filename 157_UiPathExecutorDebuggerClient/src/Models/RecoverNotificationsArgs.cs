/*
 * Arguments giving a notification index range, where the end may be null.
 */
namespace UiPath.Executor.Debugger.Client.Models
{
    public class RecoverNotificationsArgs
    {
        public int NotificationIndexStart { get; set; }

        public int? NotificationIndexEnd { get; set; }
    }
}
