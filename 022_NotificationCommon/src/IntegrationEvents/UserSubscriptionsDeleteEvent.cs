/*
 * Has the same shape as UserNotificationsDeleteEvent, a user Guid and a hard-delete flag, but is a
 * separate event type.
 */
using Notification.Common.IntegrationEvents;
using System;
using UiPath.EventBus.Events;

namespace Notification.Common.IntegrationEvents
{
    public class UserSubscriptionsDeleteEvent : IntegrationEvent
    {
        public Guid UserId { get; set; }
        public bool IsHardDelete { get; set; }
    }
}
