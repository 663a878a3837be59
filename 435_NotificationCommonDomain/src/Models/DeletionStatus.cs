/*
 * Deletion state; Deleted is 0, so it is the enum's default value.
 */
namespace Notification.Common.Domain.Models;

public enum DeletionStatus
{
    Deleted = 0,
    Deleting = 1
}
