/*
 * Maintains the activity coverage tree, with one top-level node per workflow file and a child node
 * for each test case that drove execution into it. When the coverage service reports a new
 * execution trail, the handler runs on the UI thread and keeps only covered trails. It then finds
 * or creates the workflow node by project-relative path and marks the activity on both that node
 * and the calling test case's node. A cleared trail empties the tree. Two flags held in the shared
 * debug settings are combined into the filter the service applies, and the Clear command is
 * enabled only when a coverage service exists.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.Trees;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Desktop.TreeNodes.Models;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Debugger.Execution.Services;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using UiPath.Studio.Plugin.Workflow.Execution.Services;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Models;
using UiPath.Project;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.App.Desktop.MVVM.Commands;


namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.ViewModels
{
    internal class ActivityCoverageViewModel : GenericTreeViewModel<ICoveredWorkflow>, IActivityCoverageViewModel
    {
        /// <summary>
        /// This is null when the injected trail proxy doesn't implement coverage, and every use
        /// guards for that.
        /// </summary>
        private readonly IActivityCoverageService _activityCoverageService;
        private readonly IProjectService _projectService;
        private readonly IDebugSettingsService _debugSettingsService;
        private readonly IDispatcherService _dispatcherService;
        private readonly Func<CoveredWorkflowViewModel, CoveredWorkflow, CoveredWorkflowViewModel> _coveredWorkflowViewModelFactory;
        private readonly Func<CoveredWorkflowViewModel, CoveredWorkflow, CoveringTestCaseViewModel> _coveringTestCaseViewModelFactory;

        private DebugSettings Settings => _debugSettingsService.Settings;
        public Command ClearCommand { get; }

        /// <summary>
        /// The flag lives in the debug settings rather than in a field here. Each set writes the
        /// result there and pushes a rebuilt filter to the service.
        /// </summary>
        public bool ShowCoveredActivities
        {
            get => Settings.ShowCoveredActivities;
            set
            {
                var isSet = false;
                SetIfChanged(value, ref isSet);
                Settings.ShowCoveredActivities = isSet;
                UpdateCoverageFilter();
            }
        }

        public bool ShowUncoveredActivities
        {
            get => Settings.ShowUncoveredActivities;
            set
            {
                var isSet = false;
                SetIfChanged(value, ref isSet);
                Settings.ShowUncoveredActivities = isSet;
                UpdateCoverageFilter();
            }
        }

        public ActivityCoverageViewModel(ICommandFactory commandFactory,
            IExecutionTrailProxy executionTrailService,
            IProjectService projectService,
            IDebugSettingsService debugSettingsService,
            IDispatcherService dispatcherService,
            Func<CoveredWorkflowViewModel, CoveredWorkflow, CoveredWorkflowViewModel> coveredWorkflowViewModelFactory,
            Func<CoveredWorkflowViewModel, CoveredWorkflow, CoveringTestCaseViewModel> coveringTestCaseViewModelFactory)
            : base(commandFactory)
        {
            _projectService = projectService;
            _debugSettingsService = debugSettingsService;
            _dispatcherService = dispatcherService;
            _coveredWorkflowViewModelFactory = coveredWorkflowViewModelFactory;
            _coveringTestCaseViewModelFactory = coveringTestCaseViewModelFactory;

            // The events are wired only when coverage is supported; otherwise nothing ever adds
            // nodes to the tree.
            if (executionTrailService is IActivityCoverageService activityCoverageService)
            {
                _activityCoverageService = activityCoverageService;
                _activityCoverageService.ExecutionTrailAdded += ActivityCoverageService_ExecutionTrailAdded;
                _activityCoverageService.ExecutionTrailCleared += ExecutionTrailService_ExecutionTrailCleared;
            }

            ClearCommand = commandFactory.CreateCommand(ClearCoverage, CanClearCoverage);
            // Sends the filter built from the saved settings once at construction, so the service
            // matches both flags before any toggle.
            UpdateCoverageFilter();
        }

        /// <summary>
        /// Rebuilds every workflow's children depth-first through CreateNode, reapplies the filter
        /// and signals completion. The work is synchronous, so an already-completed task is
        /// returned.
        /// </summary>
        public override Task OnRefresh()
        {
            foreach (var treeItem in TreeItems)
            {
                treeItem.SyncChildrenDepthFirst(CreateNode);
            }
            FilterItems();
            TriggerRefreshCompleted();
            return Task.FromResult(true);
        }

        protected override void OnExecuteItem(TreeNodeViewModel<ICoveredWorkflow> item, object context)
        {
            item.Execute();
        }

        protected override TreeNodeViewModel<ICoveredWorkflow> OnCreateViewModel(ICoveredWorkflow model,
            TreeNodeViewModel<ICoveredWorkflow> parentViewModel)
        {
            // CoveringTestCase must be matched first: it is passed where a CoveredWorkflow is
            // expected, so it would also match the workflow case. Workflows are roots, hence the
            // null parent, and unknown models get no node.
            switch (model)
            {
                case CoveringTestCase testCase:
                    return _coveringTestCaseViewModelFactory(parentViewModel as CoveredWorkflowViewModel, testCase);
                case CoveredWorkflow workflow:
                    return _coveredWorkflowViewModelFactory(null, workflow);
                default:
                    return null;
            }
        }

        private void ClearCoverage()
        {
            _activityCoverageService?.Clear();
        }

        private bool CanClearCoverage()
        {
            return _activityCoverageService != null;
        }

        private void ExecutionTrailService_ExecutionTrailCleared(object sender, EventArgs e)
        {
            // Dropping every node also drops each node's covered-id set, so the counts restart
            // from zero with the next trail.
            TreeItems.Clear();
            Refresh();
        }

        private void ActivityCoverageService_ExecutionTrailAdded(object sender, ActivityCoverageData coverageData)
        {
            // Must occur on the UI thread because it modifies _treeItems
            _dispatcherService.Invoke(() =>
            {
                var activityExecutionTrail = coverageData.ExecutionTrail;
                var activityId = activityExecutionTrail.ActivityIdRef;
                var isActivityCovered = activityExecutionTrail.TrailType.IsActivityCovered();

                // Only handle activity coverage trails
                if (!isActivityCovered)
                    return;

                // Workflow nodes are keyed by the path relative to the project folder. The lookup
                // below matches it against each node's display name with IsPathEqual.
                var workflowRelativePath = activityExecutionTrail.WorkflowPath.GetPathRelativeTo(_projectService.CurrentProject.Directory);

                var workflowViewModel = TreeItems.FirstOrDefault(t => t.DisplayName.IsPathEqual(workflowRelativePath));
                if (workflowViewModel is null)
                {
                    workflowViewModel = AddWorkflowNode(workflowRelativePath, activityExecutionTrail.WorkflowPath);
                }

                // Activities outside the workflow's coverable id list are ignored, so the covered
                // count only includes ids that the percentage denominator also counts.
                if (workflowViewModel is CoveredWorkflowViewModel coveredWorkflowViewModel &&
                    coveredWorkflowViewModel.Model.ActivityIds.Contains(activityId))
                {
                    coveredWorkflowViewModel.MarkActivityAsCovered(activityId);
                    UpdateCallingTestCase(coveredWorkflowViewModel, coverageData.TestCasePath, activityId);
                }
            }, true);
        }

        /// <summary>
        /// Finds or creates the test case node under the workflow and marks the same activity
        /// there. Each test case therefore shows its own share of the workflow's coverable
        /// activities.
        /// </summary>
        private void UpdateCallingTestCase(CoveredWorkflowViewModel workflowViewModel, string testCasePath, string activityId)
        {
            // The calling TestCase is the only COVERING test case
            if (AddTestCaseNode(workflowViewModel, testCasePath) is CoveringTestCaseViewModel testCaseViewModel &&
                testCaseViewModel.Model.ActivityIds.Contains(activityId))
            {
                testCaseViewModel.MarkActivityAsCovered(activityId);
            }
        }

        /// <summary>
        /// Creates a root node whose coverable ids come from the service for the absolute path, or
        /// are empty without a service, then refreshes the tree before returning the node.
        /// </summary>
        private TreeNodeViewModel<ICoveredWorkflow> AddWorkflowNode(string fileName, string path)
        {
            var workflow = new CoveredWorkflow(fileName, path)
            {
                ActivityIds = _activityCoverageService?.GetCoverableActivityIds(path) ?? Enumerable.Empty<string>()
            };

            var viewModel = CreateNode(workflow, null);
            TreeItems.Add(viewModel);
            Refresh();

            return viewModel;
        }

        private TreeNodeViewModel<ICoveredWorkflow> AddTestCaseNode(TreeNodeViewModel<ICoveredWorkflow> workflowViewModel, string testCasePath)
        {
            // Test case nodes are matched by exact string equality on the relative path, not by
            // IsPathEqual as workflow nodes are.
            var testCaseRelativePath = testCasePath.GetPathRelativeTo(_projectService.CurrentProject.Directory);

            // Check if the test case has been covered before
            var testCaseViewModel = workflowViewModel.Children.FirstOrDefault(vm => vm.DisplayName == testCaseRelativePath);

            if (testCaseViewModel != null)
                return testCaseViewModel;

            // Create test case node
            var coveringTestCase = new CoveringTestCase(testCaseRelativePath, testCasePath)
            {
                // Copy workflow activity ids because we can only cover activities that the workflow has
                ActivityIds = workflowViewModel.Model.ActivityIds
            };
            // This model should be a child of the workflow's model
            workflowViewModel.Model.AddChild(coveringTestCase);

            // The node gets the workflow node as its parent. The model was attached to the
            // workflow model just above, so the model and view trees stay in step.
            var viewModel = CreateNode(coveringTestCase, workflowViewModel);
            workflowViewModel.Children.Add(viewModel);

            return viewModel;
        }

        private void UpdateCoverageFilter()
        {
            // The flags combine: both off gives None, and both on gives Covered | Uncovered.
            var filter = ActivityCoverageFilter.None;

            if (ShowCoveredActivities)
            {
                filter |= ActivityCoverageFilter.Covered;
            }

            if (ShowUncoveredActivities)
            {
                filter |= ActivityCoverageFilter.Uncovered;
            }

            _activityCoverageService?.SetCoverageFilter(filter);
        }
    }
}
