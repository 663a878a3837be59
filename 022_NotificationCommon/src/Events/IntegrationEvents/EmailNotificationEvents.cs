using Notification.Common.IntegrationEvents;
using System.Collections.Generic;
using UiPath.EventBus.Events;

namespace Notification.Common.Events.IntegrationEvents
{
    /// <summary>
    /// A bulk of events, used to lessen the pressure on the bus
    /// </summary>
    public class EmailNotificationEvents : IntegrationEvent
    {
        /// <summary>
        /// Each element keeps its own AccountId, so one batch may span several accounts.
        /// </summary>
        public ICollection<EmailNotificationEvent> Events { get; set; }
    }
}
