/*
 * Converts project items between plain workflows and test cases by adding or removing test-case
 * file info on the current WorkflowProjectModel, then saving the project and refreshing the
 * project tree. The Can* methods gate each action: every one requires an editable project, and the
 * plural forms require every item to qualify. Each Convert* method makes the synchronous metadata
 * change first and then awaits UpdateProjectTree, so the save sees the new state. Removing
 * test-case info asks the user first when any item has a removable data variation, and a refusal
 * cancels the whole batch.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.QA.DataVariation;
using UiPath.Studio.Plugin.Workflow.QA.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.QA.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems.Process;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;

namespace UiPath.Studio.Plugin.Workflow.QA.Services
{
    internal class TestCaseConverterService : ITestCaseConverterService
    {
        private readonly IApplicationStateService _applicationStateService;
        private readonly IProjectService _projectService;
        private readonly IProjectUIService _projectUIService;
        private readonly IDataVariationProviderService _dataVariationProviderService;
        private readonly IMessageBoxService _messageBoxService;

        public TestCaseConverterService(
            IApplicationStateService applicationStateService,
            IProjectService projectService,
            IProjectUIService projectUIService,
            IDataVariationProviderService dataVariationProviderService,
            IMessageBoxService messageBoxService)
        {
            _applicationStateService = applicationStateService;
            _projectService = projectService;
            _projectUIService = projectUIService;
            _dataVariationProviderService = dataVariationProviderService;
            _messageBoxService = messageBoxService;
        }

        public bool CanConvertTestCaseToWorkflow(IProjectItem projectItem)
        {
            return _applicationStateService.CanEditProject() && CanConvertToWorkflow(projectItem);
        }

        public bool CanConvertTestCasesToWorkflows(IEnumerable<IProjectItem> projectItems)
        {
            // All returns true for an empty sequence, so an empty selection qualifies whenever the
            // project is editable.
            return _applicationStateService.CanEditProject() && projectItems.All(i => CanConvertToWorkflow(i));
        }

        public bool CanConvertWorkflowToTestCase(IProjectItem projectItem)
        {
            return _applicationStateService.CanEditProject() && CanConvertToTestCase(projectItem);
        }

        public bool CanConvertWorkflowsToTestCases(IEnumerable<IProjectItem> projectItems)
        {
            return _applicationStateService.CanEditProject() && projectItems.All(i => CanConvertToTestCase(i));
        }

        public async Task ConvertTestCaseToWorkflow(IProjectItem projectItem)
        {
            var projectItems = new List<IProjectItem> { projectItem };
            RemoveTestCaseInfo(projectItems);
            await UpdateProjectTree(projectItems);
        }

        public async Task ConvertTestCasesToWorkflows(IEnumerable<IProjectItem> projectItems)
        {
            RemoveTestCaseInfo(projectItems);
            await UpdateProjectTree(projectItems);
        }

        public async Task ConvertWorkflowToTestcase(IProjectItem projectItem)
        {
            var projectItems = new List<IProjectItem> { projectItem };
            AddTestCaseInfo(projectItems);
            await UpdateProjectTree(projectItems);
        }

        public async Task ConvertWorkflowsToTestCases(IEnumerable<IProjectItem> projectItems)
        {
            AddTestCaseInfo(projectItems);
            await UpdateProjectTree(projectItems);
        }

        private async Task UpdateProjectTree(IEnumerable<IProjectItem> projectItems)
        {
            projectItems.ToList();
            try
            {
                // The project is saved before the tree is refreshed and before icon and
                // display-name opacity are refreshed; null items are filtered out of the opacity
                // refreshes.
                await _projectService.SaveAsync(_projectService.CurrentProject, null);
                await _projectUIService.RefreshAsync();
                await _projectUIService.RefreshItemIconOpacityAsync(projectItems.Where(pi => pi != null));
                await _projectUIService.RefreshDisplayNameOpacityAsync(projectItems.Where(pi => pi != null));
            }
            catch (System.Exception e)
            {
                // Any failure in saving or refreshing is only traced, so the awaiting Convert*
                // method completes normally and the remaining refresh steps are skipped.
                e.Trace();
            }
        }

        private void RemoveTestCaseInfo(IEnumerable<IProjectItem> projectItems)
        {
            // This method and AddTestCaseInfo do nothing when the current project is not a
            // WorkflowProjectModel, yet the caller still saves and refreshes.
            if (_projectService.CurrentProject is WorkflowProjectModel projectModel)
            {
                // The question is asked once for the whole batch before any item changes;
                // declining leaves every item as it was.
                if (!RequestDataVariationRemovalConfirmation(projectItems))
                {
                    return;
                }

                foreach (IProjectItem projectItem in projectItems)
                {
                    // A data variation is removed only for items where the provider reports that
                    // it can be removed.
                    if (_dataVariationProviderService.CanRemoveDataVariation(projectItem))
                    {
                        _dataVariationProviderService.RemoveDataVariation(projectItem);
                    }

                    // Dropping the file info and the entry point turns the item back into a plain
                    // workflow; it is then detached from its parent, if it has one, before the
                    // tree refresh.
                    var fi = projectModel.GetFileInfo(projectItem.Location);
                    projectModel.RemoveFileInfo(fi);
                    projectModel.RemoveEntryPoint(projectItem.Location);
                    projectItem.Parent?.RemoveChild(projectItem);
                }
            }
        }

        private bool RequestDataVariationRemovalConfirmation(IEnumerable<IProjectItem> projectItems)
        {
            // Returns true without asking when no item has a removable data variation.
            if (projectItems.Any(p => _dataVariationProviderService.CanRemoveDataVariation(p)))
            {
                // Only an answer equal to true counts as consent.
                return _messageBoxService.ShowQuestion(strings.ConvertDataDrivenToWorkflow_Description,
                    strings.ConvertDataDrivenToWorkflow_Title) == true;
            }

            return true;
        }

        private void AddTestCaseInfo(IEnumerable<IProjectItem> projectItems)
        {
            if (_projectService.CurrentProject is WorkflowProjectModel projectModel)
            {
                foreach (IProjectItem projectItem in projectItems)
                {
                    var fi = projectModel.GetFileInfo(projectItem.Location);
                    // Items that already have file info keep it unchanged; missing info is added
                    // with a path relative to the project directory, which is null when Location
                    // is null.
                    if (fi == null)
                    {
                        var relLocation = projectItem.Location?.GetPathRelativeTo(projectModel.Directory);
                        projectModel.AddFileInfo(new TestCaseFileInfo(relLocation));
                    }

                    // As in RemoveTestCaseInfo, the item is detached from its current parent
                    // before UpdateProjectTree refreshes the tree.
                    projectItem.Parent?.RemoveChild(projectItem);
                }
            }
        }

        private bool CanConvertToWorkflow(IProjectItem projectItem)
        {
            return projectItem is TestCaseFileProjectItem;
        }

        private bool CanConvertToTestCase(IProjectItem projectItem)
        {
            // An item qualifies only if it is a workflow file that is not already a test case and
            // is neither the default entry point nor the exception handler workflow; for example,
            // the default entry point returns false even though it is a workflow file.
            if (_projectService.CurrentProject is WorkflowProjectModel
                                                      projectModel && !(projectItem is TestCaseFileProjectItem) &&
                projectItem is WorkflowFileProjectItem workflow && projectModel?.DefaultEntryPoint != workflow &&
                projectModel?.ExceptionHandlerWorkflow != workflow)
            {
                return true;
            }

            return false;
        }
    }
}
