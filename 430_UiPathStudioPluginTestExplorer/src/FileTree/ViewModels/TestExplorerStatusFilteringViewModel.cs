/*
 * Hides test explorer tree nodes by editing status. Two toggles decide whether in-progress
 * workflows and in-progress test cases stay visible, and changing either one asks the filtering
 * service to rerun the filters. Filter does its work by writing IsVisible on the node it is given
 * and returns false on every path. Nodes that are already hidden are left alone.
 */
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.TestExplorer.FileTree.Models;
using UiPath.Studio.Plugin.TestExplorer.FileTree.Services;

namespace UiPath.Studio.Plugin.TestExplorer.FileTree.ViewModels
{
    /// <summary>
    /// Responsible for the statsus filtersing logic
    /// </summary>
    internal class TestExplorerStatusFilteringViewModel : NotifyPropertyChangedImpl, ITestExplorerStatusFilteringViewModel
    {
        private readonly ITestExplorerFilteringService _filteringService;

        private bool _showInProgressTestCasesActive = true;
        private bool _showIgnoredWorkflowsActive = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="TestExplorerStatusFilteringViewModel"/> class
        /// </summary>
        /// <param name="filteringService">The service used to filter the nodes</param>
        public TestExplorerStatusFilteringViewModel(ITestExplorerFilteringService filteringService)
        {
            _filteringService = filteringService;
        }

        /// <inheritdoc />
        public bool ShowInProgressTestCasesActive
        {
            get => _showInProgressTestCasesActive;
            set
            {
                // SetIfChanged gates the refilter, so assigning the value the field already holds
                // triggers no ApplyFilters pass.
                if (SetIfChanged(value, ref _showInProgressTestCasesActive))
                {
                    _filteringService.ApplyFilters();
                }
            }
        }

        /// <inheritdoc />
        public bool ShowIgnoredWorkflowsActive
        {
            get => _showIgnoredWorkflowsActive;
            set
            {
                if (SetIfChanged(value, ref _showIgnoredWorkflowsActive))
                {
                    _filteringService.ApplyFilters();
                }
            }
        }

        /// <inheritdoc />
        public Task Initialize()
        {
            // Both flags start true, so on a fresh instance these assignments change nothing and
            // cause no filter pass; they only refilter when a flag had been turned off.
            ShowIgnoredWorkflowsActive = true;
            ShowInProgressTestCasesActive = true;

            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public bool Filter(ITreeNodeViewModel<ITestExplorerNode> node)
        {
            // A node that is already hidden is left as it is and not evaluated again.
            if (!node.IsVisible)
            {
                return false;
            }

            // A data variation follows its parent: if the parent is hidden, the variation is
            // hidden too, whatever its own status.
            if (node.Model.NodeType == TestExplorerNodeType.DataVariation
                && !node.Parent.IsVisible)
            {
                SetNodeVisibility(node, false);
                return false;
            }

            var isFilteredByEditingStatus = FilterNodeByEditingStatus(node);
            SetNodeVisibility(node, isFilteredByEditingStatus);

            return false;
        }

        private bool FilterNodeByEditingStatus(ITreeNodeViewModel<ITestExplorerNode> node)
        {
            // Only in-progress nodes can be hidden here. For example, an in-progress workflow with
            // ShowIgnoredWorkflowsActive false gives false, while an in-progress test case or data
            // variation checks ShowInProgressTestCasesActive instead; every other status gives
            // true.
            if (node.Model.EditingStatus == Project.ProjectData.Metadata.EditingStatus.InProgress)
            {
                return node.Model.NodeType == TestExplorerNodeType.Workflow
                    ? ShowIgnoredWorkflowsActive
                    : ShowInProgressTestCasesActive;
            }

            return true;
        }

        private static void SetNodeVisibility(ITreeNodeViewModel<ITestExplorerNode> node, bool isVisible)
        {
            if (isVisible)
            {
                // Showing a node goes through WalkUp with a visibility setter rather than setting
                // only this node; hiding touches this node alone.
                node.WalkUp(n => n.IsVisible = true);
            }
            else
            {
                node.IsVisible = false;
            }
        }
    }
}
