namespace UiPath.Platform.Rbac.Domain;

/// <summary>
/// Defines properties needed for tracking who created the entry.
/// </summary>
public interface ICreationTracking
{
    /// <summary>
    /// DateTime of when this was created.
    /// </summary>
    DateTime Created { get; set; }

    /// <summary>
    /// User id of who created this.
    /// </summary>
    Guid? CreatedBy { get; set; }
}
