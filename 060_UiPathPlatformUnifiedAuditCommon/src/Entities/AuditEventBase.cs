using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.Platform.UnifiedAudit.Common.EntityFrameworkCore.Entities;

/// <summary>
/// Base entity for one audit record. The MaxLength attributes bound string sizes for validation and
/// EF Core column mapping, but setters never enforce them. Only EventType, EventSource and
/// EventTarget are marked Required; the other strings may stay null.
/// </summary>
public class AuditEventBase
{
    /// <summary>
    /// Nothing assigns a value here, so a new instance carries Guid.Empty until the caller or the
    /// store sets one.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// No DateTimeKind is enforced, so values of different kinds can be stored side by side.
    /// </summary>
    public DateTime CreatedOn { get; set; }

    /// <summary>
    /// The ID of the organization the logged in user belongs to.
    /// </summary>
    public Guid OrganizationId { get; set; }

    /// <summary>
    /// The name of the organization the logged in user belongs to.
    /// </summary>
    [MaxLength(256)]
    public string OrganizationName { get; set; }

    /// <summary>
    /// The ID of the tenant the logged in user belongs to.
    /// </summary>
    public Guid? TenantId { get; set; }

    /// <summary>
    /// The name of the tenant the logged in user belongs to.
    /// </summary>
    [MaxLength(256)]
    public string TenantName { get; set; }

    /// <summary>
    /// The unique system Identifier of the logged in user that performed the action
    /// </summary>
    public Guid ActorId { get; set; }

    /// <summary>
    /// The username of the logged in user that triggered this action
    /// </summary>
    [MaxLength(256)]
    public string ActorName { get; set; }

    /// <summary>
    /// The email of the logged in user that triggered this action
    /// </summary>
    [MaxLength(256)]
    public string ActorEmail { get; set; }

    /// <summary>
    /// CRUD OPERATION e.g. Marketplace.Package.Create|Update|Delete
    /// </summary>
    [MaxLength(256)]
    [Required]
    public string EventType { get; set; }

    /// <summary>
    /// Service and path
    /// </summary>
    [MaxLength(256)]
    [Required]
    public string EventSource { get; set; }

    /// <summary>
    /// Name of the changed entity.
    /// e.g. 'Marketplace.Package <packageName>'
    /// </summary>
    [MaxLength(256)]
    [Required]
    public string EventTarget { get; set; }

    /// <summary>
    /// Contains a detailed diff of the entities that were created/updated/deleted. It can be the entire serialized entity, the diffs,
    /// or the difference between the old value and the new value
    /// example for create and update:
    /// "NewValue": "{ \"Changelog\": null, \"IsDeprecated\": false }",
    /// example for delete:
    /// "OldValue": "{ \"Changelog\": null}"
    /// </summary>        
    [MaxLength(4000)]
    public string EventDetails { get; set; }
}
