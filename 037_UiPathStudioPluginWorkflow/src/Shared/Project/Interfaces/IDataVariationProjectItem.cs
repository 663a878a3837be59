namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;

/// <summary>
/// A project item that runs over a data variation file (a test case's data source).
/// </summary>
public interface IDataVariationProjectItem
{
    /// <summary>The variation file, relative to the project's folder; null or empty when there is none.</summary>
    string DataVariationFileName { get; }
}
