/*
 * Contract for the fields every publication request shares. The correlation id is read-only
 * through a method, while all the other members have both a getter and a setter.
 */
using Notification.Common.Domain.Models;

namespace Notification.Common.Domain.RequestContracts.Publication;

public interface IPublicationRequest
{
    string? PublisherName { get; set; }

    string TopicName { get; set; }

    NotificationPriority Priority { get; set; }

    string? Message { get; set; }

    string? MessageParam { get; set; }

    string? RedirectionUrl { get; set; }

    long? PublishedOn { get; set; }

    Guid AccountId { get; set; }

    Guid? TenantId { get; set; }

    Guid GetCorrelationId();
}
