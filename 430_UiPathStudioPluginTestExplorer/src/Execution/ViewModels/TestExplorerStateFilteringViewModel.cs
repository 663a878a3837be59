using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.TestExplorer.Execution.Services;
using UiPath.Studio.Plugin.TestExplorer.FileTree.Models;
using UiPath.Studio.Plugin.TestExplorer.FileTree.Services;
using UiPath.Studio.Plugin.TestExplorer.FileTree.ViewModels;

namespace UiPath.Studio.Plugin.TestExplorer.Execution.ViewModels
{
    /// <summary>
    /// Interface for Test Explorer State Filtering View Model
    /// </summary>
    internal interface ITestExplorerStateFilteringViewModel : ITestExplorerToolbarButtonViewModel, ITestExplorerExecutionListener, ITestExplorerFilterProvider, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether the passed tests should be shown
        /// </summary>
        bool PassedTestsActive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the failed tests should be shown
        /// </summary>
        bool FailedTestsActive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the not executed tests should be shown
        /// </summary>
        bool NotExecutedTestsActive { get; set; }

        /// <summary>
        /// Gets or sets the number of passed tests
        /// </summary>
        public int PassedTestsCount { get; set; }

        /// <summary>
        /// Gets or sets the number of failed tests
        /// </summary>
        public int FailedTestsCount { get; set; }

        /// <summary>
        /// Gets or sets the number of not executed tests
        /// </summary>
        public int NotExecutedTestsCount { get; set; }
    }

    /// <summary>
    /// Responsible for the state filtersing logic
    /// </summary>
    internal class TestExplorerStateFilteringViewModel : NotifyPropertyChangedImpl, ITestExplorerStateFilteringViewModel
    {
        /// <summary>
        /// All three result toggles start true, meaning no node is hidden by execution result.
        /// </summary>
        private readonly ITestExplorerFilteringService _testExplorerFilteringService;
        private readonly ITestExplorerExecutionCache _executionCache;

        private int _passedTestsCount;

        private int _failedTestsCount;

        private int _notExecutedTestsCount;

        private bool _passedTestsActive = true;

        private bool _failedTestsActive = true;

        private bool _notExecutedTestsActive = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="TestExplorerStateFilteringViewModel"/> class
        /// </summary>
        /// <param name="filteringService">The service used to filter the nodes</param>
        /// <param name="executionCache">Cache for the tests execution state</param>
        public TestExplorerStateFilteringViewModel(ITestExplorerFilteringService filteringService, ITestExplorerExecutionCache executionCache)
        {
            _testExplorerFilteringService = filteringService;
            _executionCache = executionCache;
        }

        /// <inheritdoc />
        public bool PassedTestsActive
        {
            get => _passedTestsActive;
            set
            {
                if (SetIfChanged(value, ref _passedTestsActive))
                {
                    // Reapplies filters only on a real change, so setting the same value does not
                    // re-filter the tree.
                    _testExplorerFilteringService.ApplyFilters();
                }
            }
        }

        /// <inheritdoc />
        public bool FailedTestsActive
        {
            get => _failedTestsActive;
            set
            {
                if (SetIfChanged(value, ref _failedTestsActive))
                {
                    _testExplorerFilteringService.ApplyFilters();
                }
            }
        }

        /// <inheritdoc />
        public bool NotExecutedTestsActive
        {
            get => _notExecutedTestsActive;
            set
            {
                if (SetIfChanged(value, ref _notExecutedTestsActive))
                {
                    _testExplorerFilteringService.ApplyFilters();
                }
            }
        }

        /// <inheritdoc />
        public int PassedTestsCount
        {
            get => _passedTestsCount;
            // Counters only raise change notifications; they never trigger filtering.
            set => SetIfChanged(value, ref _passedTestsCount);
        }

        /// <inheritdoc />
        public int FailedTestsCount
        {
            get => _failedTestsCount;
            set => SetIfChanged(value, ref _failedTestsCount);
        }

        /// <inheritdoc />
        public int NotExecutedTestsCount
        {
            get => _notExecutedTestsCount;
            set => SetIfChanged(value, ref _notExecutedTestsCount);
        }

        /// <inheritdoc />
        public Task Initialize()
        {
            // Resets the toggles before counting; toggles that were off reapply filters here,
            // toggles already on do nothing.
            PassedTestsActive = true;
            FailedTestsActive = true;
            NotExecutedTestsActive = true;

            UpdateCounters();

            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public void Refresh()
        {
            // Refresh and OnExecutionDataUpdated only recount; they leave visibility unchanged.
            UpdateCounters();
        }

        /// <inheritdoc />
        public void OnExecutionDataUpdated()
        {
            UpdateCounters();
        }

        /// <inheritdoc />
        public void UpdateCounters()
        {
            // Counts come from the filtering service, not from nodes visible under this filter, so
            // hiding passed tests does not zero PassedTestsCount.
            var executionResultCounters = _testExplorerFilteringService.CountTestsByExecutionState();

            PassedTestsCount = executionResultCounters.PassedCount;
            FailedTestsCount = executionResultCounters.FailedCount;
            NotExecutedTestsCount = executionResultCounters.NotExecutedCount;
        }

        /// <inheritdoc />
        public bool Filter(ITreeNodeViewModel<ITestExplorerNode> node)
        {
            // Respects nodes hidden by an earlier filter; this filter never makes a hidden node
            // visible.
            if (!node.IsVisible)
            {
                return false;
            }

            // Hides data variations whose parent test case is hidden, so the walk-up cannot show
            // that parent again.
            if (node.Model.NodeType == TestExplorerNodeType.DataVariation
                && !node.Parent.IsVisible)
            {
                SetNodeVisibility(node, false);
                return false;
            }

            // With all three toggles on, the execution cache is not queried and every remaining
            // node is shown.
            var isFiltered = PassedTestsActive && FailedTestsActive && NotExecutedTestsActive
                                ? true
                                : GetVisibilityByExecutionState(node);

            SetNodeVisibility(node, isFiltered);

            // Always false; visibility is set through IsVisible instead.
            return false;
        }

        private bool GetVisibilityByExecutionState(ITreeNodeViewModel<ITestExplorerNode> node)
        {
            // The state is looked up by the node's identifier at filter time, so the result
            // depends on the cache contents when filtering runs.
            var executionState = _executionCache.GetExecutionState(node.Model.Identifier);

            switch (executionState)
            {
                // Matched with HasPassed and HasFailed rather than single states, so more than one
                // state value can fall into each group.
                case var state when state.HasPassed():
                    return PassedTestsActive;
                case var state when state.HasFailed():
                    return FailedTestsActive;
                // Only None counts as not executed; queued states fall to the default branch and
                // stay visible whatever the toggles are.
                case TestExplorerExecutionState.None:
                    return NotExecutedTestsActive;
                default:
                    return true;
            }
        }

        private static void SetNodeVisibility(ITreeNodeViewModel<ITestExplorerNode> node, bool isVisible)
        {
            if (isVisible)
            {
                // Showing a node also shows its ancestors; hiding touches only the node itself.
                node.WalkUp(n => n.IsVisible = true);
            }
            else
            {
                node.IsVisible = false;
            }
        }
    }
}
