using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Project.ProjectItems;

/// <summary>
/// A test case file of the project tree.
/// </summary>
public interface ITestCaseFileProjectItem : IProjectItem
{
    /// <summary>Whether the test case is ignored (left out of validation and runs).</summary>
    bool IsIgnored { get; }
}
