/*
 * A pair of string keys that links an entity to its parent entity.
 */
namespace Notification.Common.Domain.Models;

public class UserEntity
{
    public string? EntityKey { get; set; }

    public string? ParentEntityKey { get; set; }
}
