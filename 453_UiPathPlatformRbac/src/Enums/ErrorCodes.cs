namespace UiPath.Platform.Rbac.Enums;

/// <summary>
/// Error codes specific to this service.
/// </summary>
public enum ErrorCodes
{
    /// <summary>
    /// Zero value, which is also the default for an unset code.
    /// </summary>
    Unknown,
    /// <summary>
    /// Explicit value, so the number stays stable if other members are added ahead of it.
    /// </summary>
    ItemNotFound = 100,
    NoAccess
}
