using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.Platform.Rbac.Domain;

/// <summary>
/// Base entity that all our entities inherit.
/// </summary>
public abstract class BaseEntity : ICreationTracking, IModificationTracking, ISoftDeletable
{
    /// <summary>
    /// Shared primary key column for every table that holds a derived entity.
    /// </summary>
    [Column("Id")]
    public Guid Id { get; set; }

    /// <summary>
    /// DateTime of when this was created.
    /// </summary>
    [Column("Created")]
    public DateTime Created { get; set; }

    /// <summary>
    /// Id of user who created this.
    /// </summary>
    [Column("CreatedBy")]
    public Guid? CreatedBy { get; set; }

    /// <summary>
    /// DateTime of when this was updated.
    /// </summary>
    [Column("Updated")]
    public DateTime Updated { get; set; }

    /// <summary>
    /// Id of user who updated this.
    /// </summary>
    [Column("UpdatedBy")]
    public Guid? UpdatedBy { get; set; }

    /// <summary>
    /// If this entity was deleted - logical delete
    /// </summary>
    [Column("IsDeleted")]
    public bool IsDeleted { get; set; }

    /// <summary>
    /// DateTime of when the user deleted this entity.
    /// </summary>
    [Column("Deleted")]
    public DateTime? Deleted { get; set; }

    /// <summary>
    /// User id of who deleted this entity.
    /// </summary>
    [Column("DeletedBy")]
    public Guid? DeletedBy { get; set; }
}
