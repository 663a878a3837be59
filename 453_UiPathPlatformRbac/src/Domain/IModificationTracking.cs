namespace UiPath.Platform.Rbac.Domain;

/// <summary>
/// Defines properties needed for tracking who updated the entry.
/// </summary>
public interface IModificationTracking
{
    /// <summary>
    /// DateTime of when this was updated.
    /// </summary>
    DateTime Updated { get; set; }

    /// <summary>
    /// User id of who updated this.
    /// </summary>
    Guid? UpdatedBy { get; set; }
}
