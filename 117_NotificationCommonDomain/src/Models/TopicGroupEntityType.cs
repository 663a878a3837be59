/*
 * Named group whose EntityTypes list stays null unless it is assigned.
 */
using System.Collections.Generic;

namespace Notification.Common.Domain.Models
{
    public class TopicGroupEntityType
    {
        public string Name { get; set; }
        public IEnumerable<string> EntityTypes { get; set; }
    }
}
