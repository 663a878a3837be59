/*
 * Audience reach of a recipient, from one User (0) up to a whole Account (3).
 */
namespace Notification.Common.Domain.Models;

public enum Scope
{
    User = 0,
    UserGroup = 1,
    Tenant = 2,
    Account = 3
}
