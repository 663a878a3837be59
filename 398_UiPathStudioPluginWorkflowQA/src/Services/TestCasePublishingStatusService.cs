/*
 * Changes the editing status of test case items, whether they are picked directly or through
 * selected folders. Folders are expanded to the test case items they contain and duplicates are
 * removed. Each item's status is then set, the project is saved, and the display name opacity of
 * the changed items is refreshed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.ProjectItems;
using UiPath.Studio.Plugin.Workflow.QA.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.QA.Services
{
    public class TestCasePublishingStatusService : ITestCasePublishingStatusService
    {
        private readonly IApplicationStateService _applicationStateService;
        private readonly IProjectService _projectService;
        private readonly IProjectUIService _projectUIService;

        public TestCasePublishingStatusService(IApplicationStateService applicationStateService, IProjectService projectService, IProjectUIService projectUIService)
        {
            _applicationStateService = applicationStateService;
            _projectService = projectService;
            _projectUIService = projectUIService;
        }

        public bool CanChangeTestCaseStatus()
        {
            return _applicationStateService.CanEditProject();
        }

        public bool CanChangeTestCaseStatus(IEnumerable<IProjectItem> projectItems, EditingStatus newStatus)
        {
            // True only if editing is allowed and some directly selected test case item differs
            // from the new status. A selection that holds only folders gives false, even if those
            // folders contain such items.
            return _applicationStateService.CanEditProject() && projectItems.Any(i => i is TestCaseFileProjectItem item && item.Status != newStatus);
        }

        public async Task ChangeTestCaseStatus(IEnumerable<IProjectItem> projectItems, EditingStatus newStatus)
        {
            var testCasesToUpdate = GetTestCases(projectItems);
            await SetNewTestCaseStatus(testCasesToUpdate, newStatus);
        }

        public async Task ChangeTestCaseStatus(IProjectItem projectItem, EditingStatus newStatus)
        {
            var testCasesToUpdate = GetTestCases(projectItem);
            await SetNewTestCaseStatus(testCasesToUpdate, newStatus);
        }

        /// <summary>
        /// The sequence may be a deferred Distinct query; it is enumerated once to set the statuses
        /// and again for the refresh.
        /// </summary>
        private async Task SetNewTestCaseStatus(IEnumerable<TestCaseFileProjectItem> testCasesToUpdate, EditingStatus newStatus)
        {
            foreach (var testCase in testCasesToUpdate)
            {
                testCase.Status = newStatus;
            }

            await RunPostChangeActions(testCasesToUpdate);
        }

        private IEnumerable<TestCaseFileProjectItem> GetTestCases(IEnumerable<IProjectItem> projectItems)
        {
            var testCasesToUpdate = new List<TestCaseFileProjectItem>();

            foreach (var projectItem in projectItems)
            {
                testCasesToUpdate.AddRange(GetTestCases(projectItem));
            }

            // Distinct drops an item reached both directly and through a selected folder, so that
            // item is updated once.
            return testCasesToUpdate.Distinct();
        }

        private IEnumerable<TestCaseFileProjectItem> GetTestCases(IProjectItem projectItem)
        {
            var testCasesToUpdate = new List<TestCaseFileProjectItem>();

            if (projectItem is TestCaseFileProjectItem testCaseItem)
            {
                testCasesToUpdate.Add(testCaseItem);
            }
            else if(projectItem.ProjectItemType == ProjectItemType.Folder)
            {
                // A folder contributes the test case items found in its tree enumeration; items
                // that are neither folders nor test cases add nothing.
                testCasesToUpdate.AddRange(projectItem.EnumerateTreeModelItems().OfType<TestCaseFileProjectItem>());
            }

            return testCasesToUpdate;
        }

        private async Task RunPostChangeActions(IEnumerable<IProjectItem> testCases)
        {
            var workflowProject = _projectService.CurrentProject as WorkflowProjectModel;

            // The project is saved before the display refresh, and only the test case items get
            // their opacity refreshed.
            await _projectService.SaveAsync(workflowProject);
            var itemsToUpdate = new List<IProjectItem>(testCases) { workflowProject?.Root, GetProjectItem(workflowProject, workflowProject?.FilePath) };
            await _projectUIService.RefreshDisplayNameOpacityAsync(testCases);
        }

        /// <summary>
        /// Returns null for an empty path or a missing project root; otherwise returns the first
        /// tree item whose location matches the path.
        /// </summary>
        private static IProjectItem GetProjectItem(WorkflowProjectModel workflowProject, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            return workflowProject?.Root?.EnumerateTreeModelItems().FirstOrDefault(node => node.Location.IsPathEqual(path));
        }
    }
}
