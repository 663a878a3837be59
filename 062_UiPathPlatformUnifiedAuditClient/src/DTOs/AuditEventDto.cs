/*
 * Carries one audit event, with data annotation rules on each member's length, presence and
 * format.
 */
using System;
using System.ComponentModel.DataAnnotations;
using UiPath.Platform.UnifiedAudit.Client.Api.Attributes;

namespace UiPath.Platform.UnifiedAudit.Client.Api.DTOs;

public class AuditEventDto
{
    [NonEmptyGuid(false)]
    public Guid OrganizationId { get; set; }

    [MaxLength(256)]
    public string OrganizationName { get; set; }

    /// <summary>
    /// A null TenantId passes, but an explicit Guid.Empty fails; the two non-nullable Guids fail if
    /// left at their default.
    /// </summary>
    [NonEmptyGuid(true)]
    public Guid? TenantId { get; set; }

    [MaxLength(256)]
    public string TenantName { get; set; }

    [NonEmptyGuid(false)]
    public Guid ActorId { get; set; }

    [MaxLength(256)]
    public string ActorName { get; set; }

    [MaxLength(256)]
    public string ActorEmail { get; set; }

    [MaxLength(256)]
    [Required]
    public string EventType { get; set; }

    [MaxLength(256)]
    [Required]
    public string EventSource { get; set; }

    [MaxLength(256)]
    [Required]
    public string EventTarget { get; set; }

    /// <summary>
    /// Null or missing details pass; any other text must be JSON and at most 4000 characters.
    /// </summary>
    [MaxLength(4000)]
    [JSONString(true)]
    public string EventDetails { get; set; }
}
