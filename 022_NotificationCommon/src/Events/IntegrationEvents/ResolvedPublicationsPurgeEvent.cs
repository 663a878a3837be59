using System;
using System.Collections.Generic;
using UiPath.EventBus.Events;

namespace Notification.Common.Events.IntegrationEvents
{
    /// <summary>
    /// Event coming from notification manager that marks a list of deferred publication ids to be deleted or soft deleted
    /// Consumer: DataPurging
    /// </summary>
    public class ResolvedPublicationsPurgeEvent : IntegrationEvent
    {
        public List<Guid> DeferredPublicationIds { get; set; }
        /// <summary>
        /// The lower-case name is part of the message contract as it stands, and renaming it may
        /// change the serialized field.
        /// </summary>
        public bool isSoftDelete { get; set; }
    }
}
