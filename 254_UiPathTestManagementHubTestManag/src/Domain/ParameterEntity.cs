/*
 * Maps a named parameter to the Parameters table. A parameter has an optional default value and
 * hint, and is attached to an object through ObjectId and ObjectType. Rows are scoped by tenant
 * and project and tracked for creation and modification. ParameterKey builds the predicate that
 * finds one row by ObjectType, ObjectId and Id.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Domain;

[Table("Parameters")]
public class ParameterEntity : BaseGuidEntity, ICreationTracking, IModificationTracking, ITenantAware, IProjectAware
{
    [Column("Name")]
    public string Name { get; set; }

    [Column("DefaultValue")]
    public string DefaultValue { get; set; }

    [Column("Hint")]
    public string Hint { get; set; }

    /// <summary>
    /// No navigation backs this; the owning object is found only by pairing ObjectId with
    /// ObjectType.
    /// </summary>
    [Column("ObjectId")]
    public Guid ObjectId { get; set; }

    [Column("ObjectType")]
    public ObjectType ObjectType { get; set; }

    [Column(nameof(TenantId))]
    public Guid TenantId { get; set; }

    [Column(nameof(ProjectId))]
    public Guid ProjectId { get; set; }

    [Column(nameof(Created))]
    public DateTime Created { get; set; }

    [Column(nameof(Updated))]
    public DateTime Updated { get; set; }

    [Column(nameof(CreatedBy))]
    public Guid? CreatedBy { get; set; }

    [Column(nameof(UpdatedBy))]
    public Guid? UpdatedBy { get; set; }
}
