/*
 * Adds a context action to the project tree that switches selected items between published and
 * ignored from publish. EnumerateActions decides whether one button is shown and which label and
 * icon it gets. The button carries a TaskCommand that calls TogglePublishable with the same
 * selection. That method toggles the items, drops newly ignored ones from the entry points, saves
 * the project and refreshes the tree icons. Both the command's can-execute check and the handler
 * itself depend on the application state allowing project edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    public class TogglePublishableUiService : ITogglePublishableUiService, IActionUiService<IProjectItem>,
        IActionUiService<IEnumerable<IProjectItem>>
    {
        /// <summary>
        /// These are resource keys passed to the icon service, not file URIs.
        /// </summary>
        protected const string SetAsPublishableIconUri = "SetAsPublishableIcon";
        protected const string IgnoreFromPublishIconUri = "IgnoreFromPublishIcon";

        private readonly IProjectService _projectService;
        private readonly IProjectUIService _projectUiService;
        private readonly IResourceIconsService _resourceIconsService;
        private readonly IApplicationStateService _stateService;
        private readonly IProfile _profile;
        private readonly TaskCommand<ProjectItemsCommandArgs> _togglePublishable;

        public TogglePublishableUiService(IProjectService projectService,
            IProjectUIService projectUiService, IResourceIconsService resourceIconsService,
            IApplicationStateService stateService, IProfile profile,
            ICommandFactory commandFactory)
        {
            _projectService = projectService;
            _projectUiService = projectUiService;
            _resourceIconsService = resourceIconsService;
            _stateService = stateService;
            _profile = profile;
            // The command can execute only while the project can be edited. The handler checks
            // this again because state may change between showing the button and clicking it.
            _togglePublishable = commandFactory.CreateTaskCommand<ProjectItemsCommandArgs>(args => TogglePublishable(args), x => _stateService.CanEditProject());
        }

        public IEnumerable<ActionControlDescription> EnumerateActions(IProjectItem item)
        {
            // A single item is wrapped as a one-element selection so both interfaces share one set
            // of rules.
            return EnumerateActions(new[] { item });
        }

        /// <summary>
        /// Works as an iterator and yields nothing unless the current project is a
        /// WorkflowProjectModel. One unsuitable item in a multi-selection hides the action for the
        /// whole selection.
        /// </summary>
        public IEnumerable<ActionControlDescription> EnumerateActions(IEnumerable<IProjectItem> item)
        {
            if(!(_projectService.CurrentProject is WorkflowProjectModel))
            {
                yield break;
            }

            if(item.Any(c => !CanBeIgnoredFromPublish(c)))
            {
                yield break;
            }

            var args = new ProjectItemsCommandArgs() { projectItems = item };

            var togglePublishableDescription = CreateTogglePublishableDescription(args);
            if(togglePublishableDescription != null)
            {
                yield return togglePublishableDescription;
            }
        }

        private bool CanBeIgnoredFromPublish(IProjectItem item)
        {
            // An item qualifies only if it supports toggling, is not the default entry point, is
            // not project.json, and is not flagged as an exception handler. Items that do not
            // report the flag count as non-handlers.
            return item is ITogglePublishableItem && !IsDefaultEntryPoint(item) &&
                   !IsProjectItemProjectFile(item) &&
                   (item as IQueryExceptionHandler)?.IsExceptionHandler != true;
        }

        private async Task TogglePublishable(ProjectItemsCommandArgs args)
        {
            if(!_stateService.CanEditProject() || args?.projectItems == null)
            {
                return;
            }

            var itemsToProcess = args.projectItems.OfType<ITogglePublishableItem>();
            // A mixed selection is normalised toward publishing. For example, if A is ignored and
            // B is published, only A is toggled, so both end up published instead of each
            // flipping.
            if(itemsToProcess.Any(i => i.IsIgnored))
            {
                itemsToProcess = itemsToProcess.Where(a => a.IsIgnored);
            }

            var projectModel = _projectService.CurrentProject as IWorkflowProjectModel;
            foreach(var item in itemsToProcess)
            {
                item.ExecuteTogglePublishable();

                // An item that is ignored after the toggle can no longer be an entry point, so its
                // location is removed from them.
                if(item.IsIgnored)
                {
                    _projectService.CurrentProject.RemoveEntryPoint(((IProjectItem)item).Location);
                }
            }

            // Saves once after all items are toggled, then refreshes icons for the whole original
            // selection, including items that were not toggled.
            await _projectService.SaveAsync(projectModel);
            await _projectUiService.RefreshItemIconAsync(args.projectItems);
        }

        private bool IsDefaultEntryPoint(IProjectItem projectItem)
        {
            // A project with no default entry point gives false.
            return _projectService.CurrentProject.DefaultEntryPoint?.Equals(projectItem) == true;
        }

        private bool IsProjectItemProjectFile(IProjectItem projectItem)
        {
            // Items without a location can never be the project file.
            if(projectItem.Location == null)
            {
                return false;
            }

            var relativePath = projectItem.Location.GetPathRelativeTo(_projectService.CurrentProject.Directory);
            // Uses an exact, case-sensitive string comparison of the relative path against the
            // project file name.
            return relativePath.Equals("project.json");
        }

        private ActionControlDescription CreateTogglePublishableDescription(ProjectItemsCommandArgs args)
        {
            // Follows the same rule as TogglePublishable: if any selected item is ignored, the
            // button offers "set as publishable"; otherwise it offers "ignore from publish".
            var items = args.projectItems.OfType<ITogglePublishableItem>();
            if(!items.Any())
            {
                return null;
            }

            if(items.Any(i => i.IsIgnored))
            {
                return CreateCommandDescription(
                    LocalizationResources.strings.ProjectItem_SetAsPublishable,
                    _togglePublishable.WithAnalytics("SetAsPublishable"), args,
                    SetAsPublishableIconUri);
            }

            return CreateCommandDescription(
                LocalizationResources.strings.ProjectItem_IgnoreFromPublish,
                _togglePublishable.WithAnalytics("IgnoreFromPublish"), args,
                IgnoreFromPublishIconUri);
        }

        private ActionControlDescription CreateCommandDescription(string label, ICommandBase command,
            ProjectItemsCommandArgs args, string iconKey = null)
        {
            // The button is always enabled and visible. Whether it can actually run depends on the
            // command's can-execute check.
            var description = new ButtonDescription
            {
                IsEnabled = true,
                IsVisible = true,
                Label = label,
                Command = command,
                CommandParameter = args,
                IconBrush = _resourceIconsService.GetBrushFromKey(iconKey)
            };

            return description;
        }
    }
}
