/*
 * Four targeting scopes, numbered 0 to 3 from User to Account.
 */
namespace Notification.Common.Domain.Models
{
    public enum Scope
    {
        User,
        UserGroup,
        Tenant,
        Account
    }
}
