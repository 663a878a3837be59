/*
 * Supplies actions for items of the machine object source. Editable Element, AppVersion and Screen
 * nodes get an add-to-project button ahead of the inherited actions. The button's task command
 * copies the object from the machine source into the local project source, then raises
 * content-changed for the local source. It is enabled only while edit operations are allowed.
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
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Services.FindReferences;

namespace UiPath.Studio.ObjectBrowser.Services
{
    public class MachineObjectBrowserUiService : ObjectBrowserUiServiceBase, IMachineObjectBrowserUiService
    {
        public MachineObjectBrowserUiService(IObjectBrowserShellService browserService, IObjectBrowserDialogService objectBrowserDialogService, ICommandFactory commandFactory, IFindObjectReferencesUiService findObjectReferencesUiService, IResourceIconsService resourceIconsService, IApplicationStateService stateService,IOpenPackageManagerService  openPackageManagerService)
            : base(browserService, objectBrowserDialogService, commandFactory, findObjectReferencesUiService,resourceIconsService,stateService,openPackageManagerService)
        {
        }

        public override IEnumerable<ActionControlDescription> EnumerateActions(TreeNodeViewModel<INodeModel> item)
        {
            // Machine-specific buttons are placed before the inherited actions.
            return EnumerateActionsForMachineSource(item).Concat(base.EnumerateActions(item));
        }

        protected IEnumerable<ActionControlDescription> EnumerateActionsForMachineSource(TreeNodeViewModel<INodeModel> item)
        {
            // Read-only state is checked on the item's model before the object-node test. For an
            // object node, a missing or read-only source hides the button.
            if (item == null || item.Model.IsReadOnly)
            {
                yield break;
            }

            var (isObjectNode, objectNodeModel) = item.GetObjectNodeModel();
            if (isObjectNode)
            {
                // Type names are matched exactly and case-sensitively. App nodes get no button
                // here; only AppVersion, Screen and Element nodes do.
                if (objectNodeModel.Type == "Element" || objectNodeModel.Type == "AppVersion" || objectNodeModel.Type == "Screen")
                {
                    yield return new ButtonDescription()
                    {
                        Label = Resources.AddToProject,
                        Command = _commandFactory.CreateTaskCommand(async () => await AddToProject(item), CanAddToProject),
                        IconBrush = _resourceIconsService.GetBrushFromKey("AddObjectToProjectIcon"),
                        AutomationId = "ObjectBrowser_Machine_AddObjectToProject"
                    };
                }
            }
        }

        /// <summary>
        /// Both sources are fetched before the object-node check, and a non-object item returns
        /// without copying. The copy always runs from the machine source to the local source,
        /// whatever the node's own Source is.
        /// </summary>
        internal async Task AddToProject(TreeNodeViewModel<INodeModel> item)
        {
            var localProjectSource = _browserService.GetLocalSource();
            var machineSource = _browserService.GetMachineSource();
            var (isObjectNode, objectNodeModel) = item.GetObjectNodeModel();
            if (!isObjectNode)
            {
                return;
            }

            var model = objectNodeModel.GetObjectModel();
            await _browserService.CopyObject(machineSource, localProjectSource, model.Reference, model, true);
            _browserService.OnContentChanged(localProjectSource.Id);
        }

        private bool CanAddToProject()
        {
            return _stateService.AllowEditOperations;
        }
    }
}
