/*
 * Publication event that adds a scope and a target string to the base fields.
 */
using Notification.Common.Domain.Models;

namespace Notification.Common.IntegrationEvents
{
    public class PublicationEvent : BasePublicationEvent
    {
        public Scope Scope { get; set; }

        public string Target { get; set; }
    }
}
