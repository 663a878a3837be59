/*
 * Event carrying an organization Guid, a hard-delete flag and a callback URL string, all as
 * settable properties with no checks.
 */
using Notification.Common.IntegrationEvents;
using System;
using UiPath.EventBus.Events;

namespace Notification.Common.IntegrationEvents
{
    public class AccountNotificationsDeleteEvent :IntegrationEvent
    {
        public bool IsHardDelete { get; set; }
        public Guid OrganizationId { get; set; }
        public string CallbackUrl { get; set; }
    }
}
