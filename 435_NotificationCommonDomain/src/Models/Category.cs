/*
 * Severity levels for a notification, from Info (0) up to Fatal (4).
 */
namespace Notification.Common.Domain.Models;

public enum Category
{
    Info = 0,
    Success = 1,
    Warn = 2,
    Error = 3,
    Fatal = 4
}
