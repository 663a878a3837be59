/*
 * Kind of profile: a single user (0) or a user group (1).
 */
namespace Notification.Common.Domain.Models;

public enum ProfileType
{
    User = 0,
    UserGroup = 1
}
