/*
 * Recipient scopes numbered 0 to 3; User, being 0, is the default.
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
