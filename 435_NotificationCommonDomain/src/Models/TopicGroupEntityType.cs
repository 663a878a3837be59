/*
 * A named group that lists the names of the entity types it includes.
 */
namespace Notification.Common.Domain.Models;

public class TopicGroupEntityType
{
    public string? Name { get; set; }
    public IEnumerable<string>? EntityTypes { get; set; }
}
