/*
 * Integration event payload holding a list of deferred publication ids and a flag for soft
 * deletion.
 */
using System.Collections.Generic;
using UiPath.EventBus.Events;

namespace Notification.Common.Events.IntegrationEvents
{
    public class ResolvedPublicationsPurgeEvent: IntegrationEvent
    {
        public List<System.Guid> DeferredPublicationIds { get; set; }
        public bool isSoftDelete { get; set; }
    }
}
