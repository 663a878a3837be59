/*
 * Supplies the project-explorer context actions for setting a workflow as the main entry point.
 * When the EnableMultipleEntryPoints profile flag is on, it also offers actions to add the
 * workflow to, or remove it from, the project's entry points. EnumerateActions decides which
 * buttons an item gets, each button carries one of three commands built in the constructor, and
 * each command's can-execute check decides whether the button can actually run. The execute
 * methods change the current development project, save it, and then ask the project UI service to
 * refresh the affected items. Each command requires that the application state allow project
 * editing, both in its can-execute check and again when it runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Studio.App.Desktop.MVVM;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Project;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    // The plug-in's own Contracts namespace would otherwise hide the Studio contracts named below.
    using Contracts = UiPath.Studio.Contracts;

    class DevelopmentProjectItemUiService : IDevelopmentProjectItemUiService, IActionUiService<Contracts.IProjectItem>
    {
        private const string SetAsEntryPointImageUri = "SetAsMainIcon";
        protected const string EnableEntryPointImageUri = "EntryPointIcon";
        protected const string DisableEntryPointImageUri = "XamlFileIcon";
        protected readonly IProjectService _projectService;
        protected readonly IProjectUIService _projectUiService;
        protected readonly IResourceIconsService _resourceIconsService;
        protected readonly IDocumentService _documentService;
        protected readonly IExtendedFileSystem _extendedFileSystem;
        protected readonly IApplicationStateService _stateService;
        protected readonly Contracts.Profile.IProfile _profile;
        protected readonly IExperimentalFeaturesService _experimentalFeaturesService;

        /// <summary>
        /// Created through the command factory with CanSetAsMain as its can-execute check, unlike
        /// the two entry-point toggles below, which are constructed directly.
        /// </summary>
        protected readonly TaskCommand<Contracts.IProjectItem> _setAsEntryPointCommand;
        protected readonly TaskCommand<ProjectItemsCommandArgs> _disableEntryPoint;
        protected readonly TaskCommand<ProjectItemsCommandArgs> _enableEntryPoint;

        public DevelopmentProjectItemUiService(IProjectService projectService,
            IProjectUIService projectUIService,
            IResourceIconsService resourceIconsService,
            IDocumentService documentService,
            IExtendedFileSystem extendedFileSystem,
            IApplicationStateService stateService,
            Contracts.Profile.IProfile profile,
            ICommandFactory commandFactory)
        {
            _projectService = projectService;
            _resourceIconsService = resourceIconsService;
            _documentService = documentService;
            _extendedFileSystem = extendedFileSystem;
            _projectUiService = projectUIService;
            _stateService = stateService;
            _profile = profile;
            _setAsEntryPointCommand = commandFactory.CreateTaskCommand<Contracts.IProjectItem>(SetAsEntryPointExecute, CanSetAsMain);
            // Both toggles can run only when every item in the argument list passes
            // CanSetAsEntryPoint; an empty list passes because All is true when there are no
            // elements.
            _enableEntryPoint = new TaskCommand<ProjectItemsCommandArgs>(EnableEntryPoint,
                projectItemsArgs => projectItemsArgs.projectItems.All(a => CanSetAsEntryPoint(a)));
            _disableEntryPoint = new TaskCommand<ProjectItemsCommandArgs>(DisableEntryPoint,
                projectItemsArgs => projectItemsArgs.projectItems.All(a => CanSetAsEntryPoint(a)));
        }

        public IEnumerable<ActionControlDescription> EnumerateActions(Contracts.IProjectItem projectItem)
        {
            // The method is an iterator, so these checks run only when the caller enumerates it,
            // and a project that is not a development project yields no actions.
            if (_projectService.CurrentProject is not IDevelopmentProjectModel currentProject)
            {
                yield break;
            }

            // Non-file items, the current default entry point and the root project.json get no
            // entry-point actions.
            if (projectItem.ProjectItemType != Contracts.ProjectItems.ProjectItemType.File
                || IsDefaultEntryPoint(projectItem)
                || IsProjectItemProjectFile(projectItem))
            {
                yield break;
            }

            // Entry points are looked up by the path relative to the project directory.
            var filePath = projectItem.Location.GetPathRelativeTo(currentProject.Directory);
            var args = new ProjectItemsCommandArgs { projectItems = new List<Contracts.IProjectItem> { projectItem } };
            if (IsProjectItemRpaWorkflow(projectItem))
            {
                yield return SetAsEntryPointControlDescription(projectItem);

                if (_profile.GetFlag("EnableMultipleEntryPoints"))
                {
                    // A file already registered as an entry point gets the disable action,
                    // otherwise it gets the enable action, so exactly one of the two is offered.
                    if (currentProject.GetEntryPoint(filePath) == null)
                    {
                        yield return CreateCommandDescription(strings.DevelopmentProjectItemUiService_EnableEntryPoint, _enableEntryPoint, args,
                                                              EnableEntryPointImageUri);
                    }
                    else
                    {
                        yield return CreateCommandDescription(strings.DevelopmentProjectItemUiService_DisableEntryPoint, _disableEntryPoint, args,
                                                              DisableEntryPointImageUri);
                    }
                }
            }
        }

        protected bool IsProjectItemRpaWorkflow(Contracts.IProjectItem projectItem)
        {
            // Both conditions must hold: the item has a workflow file extension and reports itself
            // as RPA, and items without IQueryRpaFile count as not RPA.
            if (projectItem.Location?.HasWorkflowExtension() == true)
            {
                return (projectItem as IQueryRpaFile)?.IsRpa == true;
            }
            return false;
        }

        protected bool IsProjectItemProjectFile(Contracts.IProjectItem projectItem)
        {
            var itemLocation = projectItem.Location;
            if (itemLocation == null)
            {
                return false;
            }
            // The relative path must equal project.json exactly, so a project.json inside a
            // subfolder does not match.
            return itemLocation.GetPathRelativeTo(_projectService.CurrentProject.Directory).Equals("project.json");
        }

        protected ButtonDescription SetAsEntryPointControlDescription(Contracts.IProjectItem item)
        {
            // The button is always shown and enabled, and whether it can run is left to
            // CanSetAsMain, which also refuses any item that does not implement
            // ITogglePublishableItem because null is not equal to false.
            return new ButtonDescription
            {
                IsEnabled = true,
                IsVisible = true,
                Label = Studio.App.Desktop.LocalizationResources.strings.ProjectExplorer_SetAsEntryPointContextMenu_Header,
                Command = _setAsEntryPointCommand,
                CommandParameter = item,
                IconBrush = _resourceIconsService.GetBrushFromKey(SetAsEntryPointImageUri)
            };
        }

        protected ActionControlDescription CreateCommandDescription(string label, ICommandBase command, ProjectItemsCommandArgs args, string iconKey = null)
        {
            return new ButtonDescription
            {
                IsEnabled = true,
                IsVisible = true,
                Label = label,
                Command = command,
                CommandParameter = args,
                IconBrush = _resourceIconsService.GetBrushFromKey(iconKey)
            };
        }

        /// <summary>
        /// Used to check if a project item is a default entry point or not.
        /// </summary>
        /// <param name="projectItem">The project item to check.</param>
        /// <returns>True if the IProjectItem is the default entry point</returns>
        /// <returns>False if either:
        /// <para>The IProjectItem is not the default entry point or</para>
        /// <para>There is no default entry point.</para>
        /// </returns>
        protected bool IsDefaultEntryPoint(Contracts.IProjectItem projectItem) =>
            _projectService.CurrentProject.DefaultEntryPoint?.Equals(projectItem) ?? false;

        /// <summary>
        /// Checks the item for CanSetAsMain and IsIgnored and not default entry point
        /// </summary>
        private bool CanSetAsMain(Contracts.IProjectItem projectItem) =>
            CanSetAsEntryPoint(projectItem)
            && !IsDefaultEntryPoint(projectItem)
            && projectItem.CanSetAsMain
            && (projectItem as ITogglePublishableItem)?.IsIgnored == false;

        private bool CanSetAsEntryPoint(Contracts.IProjectItem projectItem)
        {
            // An item without IQueryExceptionHandler passes because null is not equal to true;
            // only items reported as exception handlers are refused, along with every item when
            // project editing is not allowed.
            return _stateService.CanEditProject() && (projectItem as IQueryExceptionHandler)?.IsExceptionHandler != true;
        }

        private async Task SetAsEntryPointExecute(Contracts.IProjectItem projectItem)
        {
            // Rechecked at run time because editing may have been disallowed since the command's
            // can-execute check last ran.
            if (!_stateService.CanEditProject())
            {
                return;
            }

            if (_projectService.CurrentProject is not IDevelopmentProjectModel currentDevelopmentProject)
            {
                return;
            }

            // The previous default is captured before it is overwritten, so both the old and the
            // new item can be refreshed after saving.
            var oldEntryPoint = currentDevelopmentProject.DefaultEntryPoint;
            _projectService.CurrentProject.DefaultEntryPoint = projectItem;

            if (_profile.GetFlag("EnableMultipleEntryPoints"))
            {
                currentDevelopmentProject.AddEntryPoint(projectItem.Location);
            }

            await _projectService.SaveAsync(_projectService.CurrentProject);
            // Nulls are filtered out because the project may have had no default entry point
            // before this change.
            await _projectUiService.RefreshItemsIsDistinctAsync(new Contracts.IProjectItem[] { oldEntryPoint, projectItem }.Where(pi => pi != null));
            await _projectUiService.RefreshDisplayNameOpacityAsync(new Contracts.IProjectItem[] { oldEntryPoint, projectItem });
            await _projectUiService.RefreshItemIconAsync(new Contracts.IProjectItem[] { projectItem });
        }

        protected async Task EnableEntryPoint(ProjectItemsCommandArgs args)
        {
            if (!_stateService.CanEditProject() || args is null || args.projectItems is null)
            {
                return;
            }

            var currentProject = _projectService.CurrentProject as DevelopmentProjectModel;
            foreach (var projectItem in args.projectItems)
            {
                // Enabling also marks the item as included for publishing, so an ignored file
                // becomes published when it becomes an entry point.
                currentProject.AddEntryPoint(projectItem.Location);
                (projectItem as ITogglePublishableItem)?.SetPublishableStatus(UiPath.Project.ProjectData.Metadata.EditingStatus.Included);
            }

            // The project is saved once after all items are changed, and the UI is refreshed only
            // after the save completes.
            await _projectService.SaveAsync(currentProject);
            await _projectUiService.RefreshDisplayNameOpacityAsync(args.projectItems);
            await _projectUiService.RefreshItemIconAsync(args.projectItems);
        }

        protected async Task DisableEntryPoint(ProjectItemsCommandArgs args)
        {
            if (!_stateService.CanEditProject() || args is null || args.projectItems is null)
            {
                return;
            }

            var currentProject = _projectService.CurrentProject as IDevelopmentProjectModel;
            foreach (var projectItem in args.projectItems)
            {
                // Disabling only removes the entry point: the publishing status set by
                // EnableEntryPoint is left as it is, and display opacity is not refreshed here.
                currentProject.RemoveEntryPoint(projectItem.Location);
            }

            await _projectService.SaveAsync((Contracts.IProject)currentProject);
            await _projectUiService.RefreshItemIconAsync(args.projectItems);
        }
    }
}
