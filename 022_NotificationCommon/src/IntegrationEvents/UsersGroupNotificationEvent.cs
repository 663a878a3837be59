/*
 * Extends UserGroupResolverEvent with user information kept as a single string.
 */
namespace Notification.Common.IntegrationEvents
{
    public class UsersGroupNotificationEvent : UserGroupResolverEvent
    {
        public string UserInfo { get; set; }
    }
}
