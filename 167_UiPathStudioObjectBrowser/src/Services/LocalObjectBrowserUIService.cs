/*
 * Builds the action list for items of the project's local object library and runs the copy
 * commands behind those actions. EnumerateActions chains the inherited actions, the local copy
 * buttons and any source-control actions. Each copy button runs a task command that copies the
 * node's object from its own source into the local library or the machine snippets source, then
 * raises content-changed for the target. Both buttons are enabled only while the application state
 * allows edit operations.
 */
using System.Collections.Generic;
using UiPath.PackageExplorer.Core.Services;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Services.FindReferences;
using UiPath.Studio.ObjectBrowser.SourceControl.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared;

namespace UiPath.Studio.ObjectBrowser.Services
{
    public class LocalObjectBrowserUiService : ObjectBrowserUiServiceWithAdd, ILocalObjectBrowserUiService
    {
        private readonly ISnippetsUIService _snippetsUIService;
        private readonly IProfile _profile;
        private readonly IObjectBrowserSourceControlUiService _sourceControlCommandsFactory;

        public LocalObjectBrowserUiService(IObjectBrowserShellService browserService, IObjectBrowserDialogService objectBrowserDialogService, ICommandFactory commandFactory, IFindObjectReferencesUiService findObjectReferencesUiService, IResourceIconsService resourceIconsService, IApplicationStateService stateService, ISnippetsUIService snippetsUIService, IProfile profile, IObjectBrowserSourceControlUiService sourceControlCommandsFactory, IOpenPackageManagerService  openPackageManagerService)
            : base(browserService, objectBrowserDialogService, commandFactory, findObjectReferencesUiService, resourceIconsService, stateService,openPackageManagerService)
        {
            _snippetsUIService = snippetsUIService;
            _profile = profile;
            _sourceControlCommandsFactory = sourceControlCommandsFactory;
        }

        /// <summary>
        /// The order is fixed: inherited actions first, then local copy buttons, then the
        /// source-control group with its leading separator.
        /// </summary>
        public override IEnumerable<ActionControlDescription> EnumerateActions(TreeNodeViewModel<INodeModel> item)
        {
            return base.EnumerateActions(item).Concat(EnumerateActionsForLocal(item)).Concat(EnumerateSourceControlActions(item));
        }

        /// <summary>
        /// The snippets button needs both the profile flag and browser support; if either is off,
        /// the button is hidden.
        /// </summary>
        private bool IsSnippetsEnabled()
        {
            return _profile.GetFlag("EnableSnippetsObjectBrowser") && _browserService.IsSupported();
        }

        protected IEnumerable<ActionControlDescription> EnumerateActionsForLocal(TreeNodeViewModel<INodeModel> item)
        {
            if (item == null)
            {
                yield break;
            }

            var isSnippetsEnabled = IsSnippetsEnabled();

            var (isObjectNode, objectNodeModel) = item.GetObjectNodeModel();
            // Only a read-only App node, meaning one whose source is read-only or missing, is
            // offered a copy into the local UI library. Editable App nodes do not get this button.
            if (isObjectNode && objectNodeModel.IsReadOnly && objectNodeModel.Type == "App")
            {
                yield return new ButtonDescription()
                {
                    Label = Resources.AddToUIObjects,
                    Command = _commandFactory.CreateTaskCommand(async () => await AddToUILibrary(objectNodeModel), CanAddToUILibrary),
                    IconBrush = _resourceIconsService.GetBrushFromKey("AddObjectToProjectIcon"),
                    AutomationId = "ObjectBrowser_Local_AddObjectToProject"
                };
            }

            // Offered for Element, App and Screen nodes whatever their read-only state, so a
            // read-only App can show both copy buttons.
            if (isSnippetsEnabled && isObjectNode)
            {
                if (objectNodeModel.Type == "Element" || objectNodeModel.Type == "App" || objectNodeModel.Type == "Screen")
                {
                    yield return new ButtonDescription()
                    {
                        Label = Resources.AddToSnippets,
                        Command = _commandFactory.CreateTaskCommand(async () => await AddToSnippets(objectNodeModel), CanAddToSnippets),
                        IconBrush = _resourceIconsService.GetBrushFromKey("AddObjectToSnippetsIcon"),
                        AutomationId = "ObjectBrowser_Local_AddObjectToSnippets"
                    };
                }
            }
        }

        private IEnumerable<ActionControlDescription> EnumerateSourceControlActions(TreeNodeViewModel<INodeModel> item)
        {
            var (isObjectNode, objectNodeModel) = item.GetObjectNodeModel();
            if (!isObjectNode)
            {
                yield break;
            }

            // One separator is emitted before the first source-control action. None is emitted
            // when the factory yields nothing, so no separator is left dangling at the end of the
            // list.
            var yieldSeparator = true;
            foreach (var command in _sourceControlCommandsFactory.EnumerateActions(objectNodeModel))
            {
                if (yieldSeparator)
                {
                    yield return new SeparatorDescription();
                    yieldSeparator = false;
                }

                yield return command;
            }
        }

        private bool CanAddToSnippets()
        {
            return _stateService.AllowEditOperations;
        }

        /// <summary>
        /// Copies into the machine source, then calls Focus on the snippets UI service once the
        /// copy task has completed.
        /// </summary>
        private async Task AddToSnippets(IObjectNodeModel objectNodeModel)
        {
            var snippets = _browserService.GetMachineSource();
            await CopyObject(objectNodeModel, snippets, objectNodeModel.Source);
            _snippetsUIService.Focus();
        }

        internal async Task AddToUILibrary(IObjectNodeModel objectNodeModel)
        {
            var uiLibrary = _browserService.GetLocalSource();
            await CopyObject(objectNodeModel, uiLibrary, objectNodeModel.Source);
        }

        /// <summary>
        /// Shared copy step: the node's Reference and its ObjectModel are passed to the browser
        /// service. The content-changed notification carries the target's Id and is raised only
        /// after the copy task completes.
        /// </summary>
        private async Task CopyObject(IObjectNodeModel objectNodeModel, Models.LibrarySourceModel targetSource, Models.LibrarySourceModel originSource)
        {
            var model = objectNodeModel.GetObjectModel();
            await _browserService.CopyObject(originSource, targetSource, objectNodeModel.Reference, model, true);
            _browserService.OnContentChanged(targetSource.Id);
        }

        private bool CanAddToUILibrary()
        {
            return _stateService.AllowEditOperations;
        }
    }
}
