namespace UiPath.Studio.Plugin.TestExplorer.FileTree.Services;

/// <summary>
/// Filters the test explorer's tree through its filter providers.
/// </summary>
internal interface ITestExplorerFilteringService
{
    /// <summary>Runs every filter provider over the tree's nodes again.</summary>
    void ApplyFilters();

    /// <summary>The number of tests that passed, failed and did not run.</summary>
    (int PassedCount, int FailedCount, int NotExecutedCount) CountTestsByExecutionState();
}
