/*
 * Five notification categories, numbered 0 to 4 in declaration order.
 */
namespace Notification.Common.Domain.Models
{
    public enum Category
    {
        Info,
        Success,
        Warn,
        Error,
        Fatal
    }
}
