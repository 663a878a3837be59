using Notification.Common.Domain.Models;
using System;
using UiPath.EventBus.Events;

namespace Notification.Common.IntegrationEvents
{
    /// <summary>
    /// Base event for Publication.
    /// The publication will be persisted and one or more notification events will be published solution wide by the NotificationsManager handler.
    /// Adding the TenantId to the IntegrationEvent will be problematic due to the Publications module not being tenant aware since a
    /// Publication is created by a call to subscribe to a specific topic for one publisher, but that publisher can have some of it's publications sent
    /// in Orchestrator, while some can be sent for AssistantUsers or AutomationCloudUsers, which are tenant aware and accessible trough the AC portal.
    /// This results in having all the publication stored once, and processed and sent per tenant.
    /// </summary>
    public class NotificationEvent : IntegrationEvent
    {
        /// <summary>
        /// Like BasePublicationEvent, this passes the fixed text "PublisherName" to the base, so
        /// every instance gets the same value whatever PublisherName holds.
        /// </summary>
        public NotificationEvent() : base("PublisherName")
        { }

        public Guid PublicationId { get; set; }
        public string PublisherName { get; set; }
        public Guid PublisherId { get; set; }
        public Guid TopicId { get; set; }
        public string TopicName { get; set; }
        /// <summary>
        /// UserId is a string here, while the user delete events use a Guid, so values must be
        /// converted between them.
        /// </summary>
        public string UserId { get; set; }
        public string UserEmail { get; set; }
        public NotificationPriority Priority { get; set; }
        public string MessageParam { get; set; }
        public int MessageVersion { get; set; }
        public string RedirectionUrl { get; set; }
        public long PublishedOn { get; set; }
        /// <summary>
        /// Nullable because a publication is stored once and processed and sent per tenant, as
        /// described above.
        /// </summary>
        public Guid? TenantId { get; set; }
    }
}
