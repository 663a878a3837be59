using System.Collections.Concurrent;
using UiPath.Studio.Plugin.TestExplorer.FileTree.Models;
using UiPath.Studio.Plugin.TestExplorer.FileTree.ViewModels;

namespace UiPath.Studio.Plugin.TestExplorer.Execution.Services;

/// <summary>
/// Keeps the nodes' execution states; each change is told to the execution listeners.
/// </summary>
internal class TestExplorerExecutionCache : ITestExplorerExecutionCache
{
    private readonly ConcurrentDictionary<TestExplorerNodeIdentifier, TestExplorerExecutionState> _states = new();

    // Resolved on use: the listeners are view models that take the cache themselves.
    private readonly Func<IEnumerable<ITestExplorerExecutionListener>> _executionListeners;

    public TestExplorerExecutionCache(Func<IEnumerable<ITestExplorerExecutionListener>> executionListeners)
    {
        _executionListeners = executionListeners;
    }

    /// <inheritdoc />
    public TestExplorerExecutionState GetExecutionState(TestExplorerNodeIdentifier identifier)
        => _states.TryGetValue(identifier, out var state) ? state : TestExplorerExecutionState.None;

    /// <summary>Records the node's state and tells the execution listeners.</summary>
    public void SetExecutionState(TestExplorerNodeIdentifier identifier, TestExplorerExecutionState state)
    {
        _states[identifier] = state;
        foreach (var listener in _executionListeners())
        {
            listener.OnExecutionDataUpdated();
        }
    }
}
