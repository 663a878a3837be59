/*
 * Adds a user group id and an account Guid to every field inherited from NotificationEvent.
 */
using Notification.Common.IntegrationEvents;
using System;

namespace Notification.Common.Events.IntegrationEvents
{
    public class DeferredUsergroupNotificationEvent : NotificationEvent
    {
        public string UserGroupId { get; set; }

        public Guid AccountId { get; set; }
    }
}
