/*
 * Builds the entry-point actions offered when several project items are selected in a development
 * project. EnumerateActions rejects the selection outright unless every item is a workflow that is
 * neither the default entry point nor the project file. It then counts how many selected items are
 * already entry points and yields a single Disable or Enable command for the whole selection. The
 * count comes from CountPrivateFilesAndEnabledEntryPoints, which looks each item up by its path
 * relative to the project directory. Both the offered action and the entry-point count depend on
 * the "EnableMultipleEntryPoints" profile flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Project;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.ProjectItems;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class DevelopmentProjectMultiItemUiService : DevelopmentProjectItemUiService, IDevelopmentProjectMultiItemUiService, IActionUiService<IEnumerable<IProjectItem>>
    {
        public DevelopmentProjectMultiItemUiService(IProjectService projectService, IProjectUIService projectUIService, IResourceIconsService resourceIconsService, IDocumentService documentService, IExtendedFileSystem extendedFileSystem, IApplicationStateService stateService, IProfile profile, ICommandFactory commandFactory) : base(projectService, projectUIService, resourceIconsService, documentService, extendedFileSystem, stateService, profile, commandFactory)
        {
        }

        public IEnumerable<ActionControlDescription> EnumerateActions(IEnumerable<IProjectItem> projectItems)
        {
            // Only development project models are handled; with no current project, or any other
            // project type, the iterator ends without yielding anything.
            var currentProject = _projectService.CurrentProject as IDevelopmentProjectModel;
            if (currentProject == null)
            {
                yield break;
            }

            // One ineligible item suppresses the action for the whole selection. An empty
            // selection passes this check because Any is false.
            if (projectItems.Any(item => item.ProjectItemType != ProjectItemType.Workflow || IsDefaultEntryPoint(item) || IsProjectItemProjectFile(item)))
            {
                yield break;
            }

            // Only the second tuple element is used here; the private-file count is discarded.
            var enabledEntryPoints = CountPrivateFilesAndEnabledEntryPoints(projectItems, currentProject).Item2;
            var args = new ProjectItemsCommandArgs {projectItems = projectItems};

            // Both the flag and the RPA-workflow check on every item are required; if either
            // fails, nothing is yielded.
            if (_profile.GetFlag("EnableMultipleEntryPoints") && projectItems.All(item => IsProjectItemRpaWorkflow(item)))
            {
                // Disable is offered only when every selected item is already an entry point. For
                // example, 3 items with 2 entry points gives Enable for the mixed selection. An
                // empty selection counts 0 of 0 and so gets Disable.
                if (enabledEntryPoints == projectItems.Count())
                {
                    yield return CreateCommandDescription(strings.DevelopmentProjectItemUiService_DisableEntryPoint, _disableEntryPoint, args, DisableEntryPointImageUri);
                }
                else
                {
                    yield return CreateCommandDescription(strings.DevelopmentProjectItemUiService_EnableEntryPoint, _enableEntryPoint, args, EnableEntryPointImageUri);
                }
            }
        }

        /// <summary>
        /// Returns (private files, enabled entry points). An item counts as private when its
        /// relative path matches an entry in IgnoredFiles by IsPathEqual. Entry points are counted
        /// only while the flag is on, so with the flag off the second element is always 0.
        /// </summary>
        private (int,int) CountPrivateFilesAndEnabledEntryPoints(IEnumerable<IProjectItem> projectItems, IDevelopmentProjectModel currentProject)
        {
            var privateFiles = 0;
            var enabledEntryPoints = 0;
            var isMultipleEntryPointEnabled = _profile.GetFlag("EnableMultipleEntryPoints");
            foreach (var projectItem in projectItems)
            {
                // The relative path is the key for both the IgnoredFiles comparison and the
                // GetEntryPoint lookup below.
                var filePath = projectItem.Location.GetPathRelativeTo(currentProject.Directory);
                if (currentProject.IgnoredFiles.Any(a => a.IsPathEqual(filePath)))
                {
                    privateFiles++;
                }

                if (isMultipleEntryPointEnabled && currentProject.GetEntryPoint(filePath) != null)
                {
                    enabledEntryPoints++;
                }
            }

            return (privateFiles, enabledEntryPoints);
        }
    }
}
