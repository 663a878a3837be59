/*
 * Adds an Extract as Library button to the project explorer's actions for folders in process or
 * test workflow projects, and runs the manager's Extract when it is clicked. The command is built
 * once in the constructor and shared by every button description.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.Shell.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Shell.Services.Interfaces;
using ITreeModel = UiPath.Studio.Contracts.Interfaces.ITreeModel<UiPath.Studio.Contracts.IProjectItem>;

namespace UiPath.Studio.Plugin.Workflow.Shell.Services
{
    internal class ExtractAsLibraryUiService : IExtractAsLibraryUiService
    {
        private const string LibraryProjectRootUri = "LibraryProject";
        private readonly IProjectService _projectService;
        private readonly IResourceIconsService _resourceIconsService;
        private readonly IExtractAsLibraryManagerService _extractAsLibraryService;
        private readonly TaskCommand _extractAsLibraryCommand;

        public ExtractAsLibraryUiService(
            IProjectService projectService,
            IResourceIconsService resourceIconsService,
            ICommandFactory commandFactory,
            IApplicationStateService stateService,
            IExtractAsLibraryManagerService extractAsLibraryService)
        {
            _projectService = projectService;
            _resourceIconsService = resourceIconsService;
            _extractAsLibraryService = extractAsLibraryService;
            // The command can run only while the application state allows editing the project, and
            // each run is recorded under the analytics name given here.
            _extractAsLibraryCommand = commandFactory.CreateTaskCommand(
                                                   ExtractAsLibraryExecute,
                                                   () => stateService.CanEditProject())
                                               .WithAnalytics("Project.ExtractAsLibrary");

        }

        /// <summary>
        /// An iterator, so the checks run when the caller enumerates; a non-folder item, or a
        /// folder in a project of any other output type or a non-workflow project, gets an empty
        /// sequence.
        /// </summary>
        public IEnumerable<ActionControlDescription> EnumerateActions(IProjectItem item)
        {
            if (item.ProjectItemType == ProjectItemType.Folder &&
                _projectService.CurrentProject is IWorkflowProjectModel projectModel &&
                (projectModel.OutputType == UiPath.Project.ProjectData.OutputType.Process ||
                projectModel.OutputType == UiPath.Project.ProjectData.OutputType.Tests))
            {
                yield return ExtractAsLibraryControlDescription();
            }
        }

        private ActionControlDescription ExtractAsLibraryControlDescription()
        {
            // No CommandParameter is set, so the clicked folder is not passed on; Extract works
            // from the whole current project.
            return new ButtonDescription
            {
                IsEnabled = true,
                IsVisible = true,
                Label = strings.ExtractAsLibrary,
                Command = _extractAsLibraryCommand,
                IconBrush = _resourceIconsService.GetBrushFromKey(LibraryProjectRootUri),
                AutomationId = "ProjectExplorer_ContextMenu_ExtractAsLibrary"
            };
        }

        /// <summary>
        /// Wraps the manager call so it fits the TaskCommand's parameterless delegate.
        /// </summary>
        private async Task ExtractAsLibraryExecute()
        {
            await _extractAsLibraryService.Extract();
        }
    }
}
