using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Plugin.TestExplorer.Execution;
using UiPath.Studio.Plugin.TestExplorer.Execution.Services;
using UiPath.Studio.Plugin.TestExplorer.FileTree.Models;
using UiPath.Studio.Plugin.TestExplorer.FileTree.ViewModels;

namespace UiPath.Studio.Plugin.TestExplorer.FileTree.Services;

/// <summary>
/// Filters the test explorer's tree: every node is shown again, then each filter provider sees
/// every node, parents before their children; the filter listeners are told at the end.
/// </summary>
internal class TestExplorerFilteringService : ITestExplorerFilteringService
{
    private readonly Func<IEnumerable<ITreeNodeViewModel<ITestExplorerNode>>> _rootNodes;
    private readonly ITestExplorerExecutionCache _executionCache;

    // Resolved on use: the providers and listeners are view models that take this service.
    private readonly Func<IEnumerable<ITestExplorerFilterProvider>> _filterProviders;
    private readonly Func<IEnumerable<ITestExplorerFilterListener>> _filterListeners;

    /// <param name="rootNodes">The top nodes of the tree as it is now.</param>
    public TestExplorerFilteringService(
        Func<IEnumerable<ITreeNodeViewModel<ITestExplorerNode>>> rootNodes,
        ITestExplorerExecutionCache executionCache,
        Func<IEnumerable<ITestExplorerFilterProvider>> filterProviders,
        Func<IEnumerable<ITestExplorerFilterListener>> filterListeners)
    {
        _rootNodes = rootNodes;
        _executionCache = executionCache;
        _filterProviders = filterProviders;
        _filterListeners = filterListeners;
    }

    /// <inheritdoc />
    public void ApplyFilters()
    {
        var nodes = AllNodes().ToList();
        nodes.ForEach(node => node.IsVisible = true);
        foreach (var provider in _filterProviders())
        {
            nodes.ForEach(node => provider.Filter(node));
        }

        foreach (var listener in _filterListeners())
        {
            listener.OnItemsFiltered();
        }
    }

    /// <inheritdoc />
    public (int PassedCount, int FailedCount, int NotExecutedCount) CountTestsByExecutionState()
    {
        var states = AllNodes()
            .Where(node => node.Model.NodeType == TestExplorerNodeType.TestCase)
            .Select(node => _executionCache.GetExecutionState(node.Model.Identifier))
            .ToList();

        return (states.Count(state => state.HasPassed()),
            states.Count(state => state.HasFailed()),
            states.Count(state => state == TestExplorerExecutionState.None));
    }

    private IEnumerable<ITreeNodeViewModel<ITestExplorerNode>> AllNodes()
    {
        var pending = new Stack<ITreeNodeViewModel<ITestExplorerNode>>(_rootNodes().Reverse());
        while (pending.Count > 0)
        {
            var node = pending.Pop();
            yield return node;
            foreach (var child in node.Children.Reverse())
            {
                pending.Push(child);
            }
        }
    }
}
