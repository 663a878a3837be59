/*
 * Contract for the common publication fields that BasePublicationRequest implements; it carries no
 * validation attributes, so those rules live only on the class.
 */
using System;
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
}
