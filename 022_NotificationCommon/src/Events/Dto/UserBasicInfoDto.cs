/*
 * Holds a user's identifier and email address as plain settable strings.
 */
namespace Notification.Common.Events.Dto
{
    public class UserBasicInfoDto
    {
        public string UserId { get; set; }

        public string UserEmail { get; set; }
    }
}
