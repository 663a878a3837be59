/*
 * Base for publication requests: shared fields carrying validation attributes, plus a correlation
 * id fixed for each instance. The id is read through GetCorrelationId, and nothing can set it
 * after construction.
 */
using Notification.Common.Domain.Models;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Notification.Common.Domain.RequestContracts.Publication;

public class BasePublicationRequest : IPublicationRequest
{
    /// <summary>
    /// Readonly and assigned only in the constructor, so one request keeps one correlation id for
    /// its whole lifetime.
    /// </summary>
    private readonly Guid _correlationId;

    public BasePublicationRequest()
    {
        _correlationId = Guid.NewGuid();
    }

    public Guid GetCorrelationId()
    {
        return _correlationId;
    }

    /// <summary>
    /// The limits 50, 2000 and 250 on these properties match PropertyLength.Name,
    /// MessageTemplateLength and Url, but are written here as literals.
    /// </summary>
    [StringLength(50)] public string? PublisherName { get; set; }

    [Required]
    [StringLength(50)]
    public string TopicName { get; set; }

    /// <summary>
    /// DefaultValue only documents the default; the initializer makes an unset property hold Medium.
    /// </summary>
    [DefaultValue(NotificationPriority.Medium)]
    public NotificationPriority Priority { get; set; } = NotificationPriority.Medium;

    [StringLength(2000)] public string? Message { get; set; }
    public string? MessageParam { get; set; }

    [Url]
    [StringLength(250)]
    public string? RedirectionUrl { get; set; }

    public long? PublishedOn { get; set; }

    [Required]
    public Guid AccountId { get; set; }

    /// <summary>
    /// TenantId is optional; IsValidTenant skips its check when the id is null.
    /// </summary>
    public Guid? TenantId { get; set; }
}
