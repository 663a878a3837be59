using UiPath.Studio.Plugin.TestExplorer.FileTree.Models;

namespace UiPath.Studio.Plugin.TestExplorer.Execution.Services;

/// <summary>
/// The execution states of the test explorer's nodes, by node identifier.
/// </summary>
internal interface ITestExplorerExecutionCache
{
    /// <summary>The node's state; None for a node that has not run.</summary>
    TestExplorerExecutionState GetExecutionState(TestExplorerNodeIdentifier identifier);
}
