/*
 * Two deletion states: Deleted is 0 and Deleting is 1.
 */
namespace Notification.Common.Domain.Models;
public enum DeletionStatus
{
    Deleted,
    Deleting
}
