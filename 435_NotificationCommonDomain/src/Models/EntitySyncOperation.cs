/*
 * Sync action for an entity event; Add is 0, the default.
 */
namespace Notification.Common.Domain.Models;

public enum EntitySyncOperation
{
    Add = 0,
    Delete = 1
}
