namespace UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

/// <summary>
/// Test set execution type enum.
/// </summary>
public enum TestSetExecutionType
{
    /// <summary>
    /// Manual.
    /// </summary>
    Manual = 0,

    /// <summary>
    /// Automated.
    /// </summary>
    Automated = 1,
}
