namespace UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

/// <summary>
/// Enum representing the different Filters that can be applied on TestManager Object Types.
/// </summary>
public enum FilterType
{
    TestCasesByLabel = 1,
}
