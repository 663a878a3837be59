namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

/// <summary>
/// Values are stored numerically, so keep them as they are.
/// </summary>
public enum UpdateMode
{
    OnCreateConfiguration = 0,
    OnUpdateConfiguration = 1,

    /// <summary>
    /// A connector's configuration was saved with its settings, or cleared.
    /// </summary>
    CreateOrUpdate = 2,
    Delete = 3,
}
