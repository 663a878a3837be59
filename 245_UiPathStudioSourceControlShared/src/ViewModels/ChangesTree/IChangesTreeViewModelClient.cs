/*
 * Hooks that supply a changes tree with its content and behavior: asynchronously fetched changes,
 * single-selection menu actions, node filters, double-click handling and an inclusion test for
 * each node.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Desktop.TreeNodes.TreeNodeOperations;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree
{
    public interface IChangesTreeViewModelClient
    {
        Task<IReadOnlyCollection<IChange>> GetChanges();
        IEnumerable<ActionControlDescription> GetSingleSelectMenuActions(TreeNodeViewModel<IChangeTreeNode> item);
        IEnumerable<ShouldStopAction<IChangeTreeNode>> GetFilters();
        /// <summary>
        /// Returns a bool for the double-clicked node.
        /// </summary>
        bool HandleItemDoubleClick(TreeNodeViewModel<IChangeTreeNode> item);
        bool IsIncluded(IChangeTreeNode item);
    }
}
