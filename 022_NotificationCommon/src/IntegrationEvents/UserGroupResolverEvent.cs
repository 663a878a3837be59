/*
 * Notification event that adds a user group id and an account Guid.
 */
using System;

namespace Notification.Common.IntegrationEvents
{
    public class UserGroupResolverEvent : NotificationEvent
    {
        public string UserGroupId { get; set; }

        public Guid AccountId { get; set; }
    }
}
