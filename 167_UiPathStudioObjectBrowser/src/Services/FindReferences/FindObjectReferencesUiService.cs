/*
 * Builds the Find References command for an object browser node and runs the search behind it. The
 * command can execute while the references service reports availability. When run, it saves all
 * documents and then gives the core UI service a query delegate. That delegate searches by the
 * node's Reference and groups hits per workflow, naming each group by its path relative to the
 * project directory, in name order. The request is labelled by the node name and its parent's tree
 * path.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared.Extensions;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.FindReferences;
using UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Models;

namespace UiPath.Studio.ObjectBrowser.Services.FindReferences
{
    class FindObjectReferencesUiService : IFindObjectReferencesUiService
    {
        private readonly IActivityReferenceNavigator _activityReferenceNavigator;
        private readonly ICommandFactory _commandFactory;
        private readonly IDocumentService _documentService;
        private readonly IFindObjectReferencesService _findObjectReferencesService;
        private readonly IFindReferenceUiServiceCore _findReferenceUiServiceCore;
        private readonly IProjectService _projectService;

        public FindObjectReferencesUiService(ICommandFactory commandFactory, IFindObjectReferencesService findObjectReferencesService, IFindReferenceUiServiceCore findReferenceUiServiceCore,
            IActivityReferenceNavigator activityReferenceNavigator, IProjectService projectService, IDocumentService documentService)
        {
            _commandFactory = commandFactory;
            _findObjectReferencesService = findObjectReferencesService;
            _findReferenceUiServiceCore = findReferenceUiServiceCore;
            _activityReferenceNavigator = activityReferenceNavigator;
            _projectService = projectService;
            _documentService = documentService;
        }

        /// <summary>
        /// The model is captured by the lambda, so each command searches the node it was created
        /// for.
        /// </summary>
        public UiPath.Studio.App.Desktop.MVVM.Commands.TaskCommand CreateCommand(IObjectNodeModel model)
        {
            return _commandFactory.CreateTaskCommand(async () =>
                await FindObjectReferences(model), CanFindReferences);
        }

        /// <summary>
        /// Passed as the command's can-execute check, so the command follows IsAvailable.
        /// </summary>
        private bool CanFindReferences()
        {
            return _findObjectReferencesService.IsAvailable;
        }

        private async Task FindObjectReferences(IObjectNodeModel objectModel)
        {
            // Awaited before the query starts, so unsaved edits are written out before workflows
            // are searched.
            await _documentService.SaveAll();
            await _findReferenceUiServiceCore.ExecuteQueryAndDisplayResults(
                async ct =>
                {
                    var projectDir = _projectService.CurrentProject.Directory;
                    // The cancellation token comes from the core UI service and reaches the
                    // database query unchanged.
                    var results = await _findObjectReferencesService.FindReferencesAsync(new FindObjectReferencesArgs(objectModel.Reference), ct);
                    // The description uses the parent's path, not the node's own, so a node Button
                    // under Screen under App is described by the path built from App and Screen.
                    var requestInfo = new RequestInfo { Name = objectModel.Name, Description = objectModel.Parent.GetModelTreePath() };
                    // Group keys arrive as absolute paths from FindReferencesAsync; they are shown
                    // relative to projectDir and sorted by that relative name with the default
                    // string comparer.
                    var groups = results.Select(group => new GroupReferenceResults(PathUtils.BuildRootRelativePath(group.Key, projectDir), group.Value)).OrderBy(g => g.GroupName).ToList();
                    return new DisplayReferenceResultsArgs
                    {
                        Navigator = _activityReferenceNavigator,
                        RequestInfo = requestInfo,
                        Results = groups
                    };
                });
        }
    }
}
