/*
 * Publication event that lists its recipients directly as a sequence of Recipient values.
 */
using Notification.Common.Domain.Models;
using System.Collections.Generic;

namespace Notification.Common.IntegrationEvents
{
    public class PublicationForRecipientsEvent : BasePublicationEvent
    {
        public IEnumerable<Recipient> Recipients { get; set; }
    }
}
