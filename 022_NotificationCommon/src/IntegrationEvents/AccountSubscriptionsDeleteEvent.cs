/*
 * Has the same three properties as AccountNotificationsDeleteEvent: an organization Guid, a
 * hard-delete flag and a callback URL. It is a separate event type, distinct from that one.
 */
using Notification.Common.IntegrationEvents;
using System;
using UiPath.EventBus.Events;

namespace Notification.Common.IntegrationEvents
{
    public class AccountSubscriptionsDeleteEvent : IntegrationEvent
    {
        public bool IsHardDelete { get; set; }
        public Guid OrganizationId { get; set; }
        public string CallbackUrl { get; set; }
    }
}
