/*
 * Common publication request fields, checked by data-annotation attributes whose limits come from
 * PropertyLength; the V1 and V2 requests extend it with recipient data.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Notification.Common.Domain.Constants;
using Notification.Common.Domain.Models;

namespace Notification.Common.Domain.RequestContracts.Publication;
public class BasePublicationRequest : IPublicationRequest
{
    [StringLength(PropertyLength.Name)]
    public string? PublisherName { get; set; }

    [Required]
    [StringLength(PropertyLength.Name)]
    public string TopicName { get; set; }

    /// <summary>
    /// DefaultValue only documents the default; the initializer makes an unset enum hold Medium.
    /// </summary>
    [DefaultValue(NotificationPriority.Medium)]
    public NotificationPriority Priority { get; set; } = NotificationPriority.Medium;

    /// <summary>
    /// Message may be null but may not exceed 2000 characters.
    /// </summary>
    [StringLength(PropertyLength.MessageTemplateLength)]
    public string? Message { get; set; }

    public string? MessageParam { get; set; }

    /// <summary>
    /// A non-null RedirectionUrl must pass both the URL format check and the 250-character limit.
    /// </summary>
    [Url]
    [StringLength(PropertyLength.Url)]
    public string? RedirectionUrl { get; set; }

    public long? PublishedOn { get; set; }

    [Required]
    public Guid AccountId { get; set; }

    /// <summary>
    /// TenantId may be null, and IsValidTenant accepts a null tenant id without checking the list.
    /// </summary>
    public Guid? TenantId { get; set; }
}
