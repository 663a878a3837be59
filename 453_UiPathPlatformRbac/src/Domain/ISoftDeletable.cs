namespace UiPath.Platform.Rbac.Domain;

/// <summary>
/// Defines that the entity is able to do soft/logical deletes instead of permanently deleting it right away.
/// </summary>
public interface ISoftDeletable
{
    /// <summary>
    /// If this entity was deleted - logical delete
    /// </summary>
    bool IsDeleted { get; set; }

    /// <summary>
    /// DateTime of when the user deleted this entity.
    /// </summary>
    DateTime? Deleted { get; set; }

    /// <summary>
    /// User id of who deleted this entity.
    /// </summary>
    Guid? DeletedBy { get; set; }
}
