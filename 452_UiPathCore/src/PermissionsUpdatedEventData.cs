/*
 * Event naming the users whose permissions changed; the constructor keeps the given sequence
 * itself, so a deferred query would run again each time it is enumerated.
 */
using Abp.Events.Bus;
using System.Collections.Generic;

namespace UiPath.Core
{
    public class PermissionsUpdatedEventData : EventData
    {
        public PermissionsUpdatedEventData(IEnumerable<long> userIds)
        {
            UserIds = userIds;
        }

        public IEnumerable<long> UserIds { get; set; }
    }
}
