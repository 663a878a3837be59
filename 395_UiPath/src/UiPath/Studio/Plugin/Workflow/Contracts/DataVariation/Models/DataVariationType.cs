namespace UiPath.Studio.Plugin.Workflow.Contracts.DataVariation.Models;

/// <summary>
/// Where a test case's data variations come from: a file kept with the project, or data read at
/// run time from a test data queue or a data service entity.
/// </summary>
public enum DataVariationType
{
    File,
    TestDataQueue,
    Entity,
}
