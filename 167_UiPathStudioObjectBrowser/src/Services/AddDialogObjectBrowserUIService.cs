/*
 * Supplies object-browser actions for the add dialog. For a tree item it offers only the add
 * actions inherited from its base class. They appear only when the item wraps an object node that
 * is editable and the dialog service accepts adding to that item.
 */
using System.Collections.Generic;
using UiPath.PackageExplorer.Core.Services;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Services.FindReferences;

namespace UiPath.Studio.ObjectBrowser.Services
{
    public class AddDialogObjectBrowserUiService : ObjectBrowserUiServiceWithAdd, IAddDialogObjectBrowserUiService
    {
        public AddDialogObjectBrowserUiService(IObjectBrowserShellService browserService, IObjectBrowserDialogService objectBrowserDialogService, ICommandFactory commandFactory, IFindObjectReferencesUiService findObjectReferencesUiService, IResourceIconsService resourceIconsService, IApplicationStateService  stateService, IOpenPackageManagerService  openPackageManagerService)
            : base(browserService, objectBrowserDialogService, commandFactory, findObjectReferencesUiService, resourceIconsService, stateService, openPackageManagerService)
        {
        }

        /// <summary>
        /// Each guard ends the sequence with no actions. This override does not include
        /// base.EnumerateActions, so a read-only node or a rejected item gets an empty action list.
        /// </summary>
        public override IEnumerable<ActionControlDescription> EnumerateActions(TreeNodeViewModel<INodeModel> item)
        {
            var (isObjectNode, objectNodeModel) = item.GetObjectNodeModel();
            if (!isObjectNode || objectNodeModel == null)
            {
                yield break;
            }
            if (objectNodeModel.IsReadOnly)
            {
                yield break;
            }
            if (_objectBrowserDialogService.AcceptsAdd(item))
            {
                foreach (var actionControlDescription in GetAddItems(item))
                {
                    yield return actionControlDescription;
                }
            }
        }
    }
}
