/*
 * Five categories, numbered 0 (Info) through 4 (Fatal).
 */
namespace Notification.Common.Domain.Models;
public enum Category
{
    Info,
    Success,
    Warn,
    Error,
    Fatal
}
