/*
 * Event that names one user by Guid and flags whether deleting their notifications is a hard
 * delete.
 */
using Notification.Common.IntegrationEvents;
using System;
using UiPath.EventBus.Events;

namespace Notification.Common.IntegrationEvents
{
    public class UserNotificationsDeleteEvent : IntegrationEvent
    {
        public Guid UserId { get; set; }
        public bool IsHardDelete { get; set; }
    }
}
