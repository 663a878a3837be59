/*
 * Shared base for publication events, holding publisher, topic, message, priority, publish time
 * and account and optional tenant data. PublicationEvent adds a scope and a target to it, and
 * PublicationForRecipientsEvent adds a list of recipients.
 */
using Notification.Common.Domain.Models;
using System;
using UiPath.EventBus.Events;

namespace Notification.Common.IntegrationEvents
{
    public class BasePublicationEvent : IntegrationEvent
    {
        /// <summary>
        /// Passes the fixed text "PublisherName" to the IntegrationEvent constructor, not the value
        /// of the PublisherName property, which is still unset here.
        /// </summary>
        public BasePublicationEvent() : base("PublisherName") { }
        public Guid PublisherId { get; set; }
        public string PublisherName { get; set; }
        public Guid TopicId { get; set; }
        public string TopicName { get; set; }
        public string UserEmail { get; set; }
        public NotificationPriority Priority { get; set; }
        public string MessageParam { get; set; }
        public int MessageVersion { get; set; }
        public string RedirectionUrl { get; set; }
        public long PublishedOn { get; set; }
        public Guid AccountId { get; set; }
        public Guid? TenantId { get; set; }
    }
}
