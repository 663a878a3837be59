/*
 * Notification event that also carries the Guid of an account.
 */
using System;

namespace Notification.Common.IntegrationEvents
{
    public class EmailNotificationEvent : NotificationEvent
    {
        public Guid AccountId { get; set; }
    }
}
