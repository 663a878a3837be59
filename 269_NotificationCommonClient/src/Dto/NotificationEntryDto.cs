/*
 * Extends NotificationEvent with a message text and a read flag.
 */
using Notification.Common.IntegrationEvents;

namespace Notification.Common.Client.Dto
{
    public class NotificationEntryDto : NotificationEvent
    {
        public string Message { get; set; }
        public bool IsRead { get; set; }
    }
}
