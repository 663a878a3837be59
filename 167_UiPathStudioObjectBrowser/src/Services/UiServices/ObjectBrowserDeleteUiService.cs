/*
 * Offers a Delete button in an object-browser node's context menu. No button appears for a null
 * node, when the browser service reports it is unsupported, or for a read-only model. A button is
 * also only offered for object nodes that are neither a Library nor a LibraryCollection. The
 * command itself comes from the file-system service, built for that node.
 */
using System.Collections.Generic;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.Interfaces;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.NodeModels;

namespace UiPath.Studio.ObjectBrowser.Services.UiServices
{
    internal class ObjectBrowserDeleteUiService : IObjectBrowserDeleteUiService
    {
        private readonly IObjectBrowserShellService _browserService;
        private readonly IObjectBrowserFileSystemService _obFileSystemService;
        private readonly IResourceIconsService _resourceIconsService;

        public ObjectBrowserDeleteUiService(IObjectBrowserShellService browserService, IObjectBrowserFileSystemService obFileSystemService,
            IResourceIconsService resourceIconsService)
        {
            _browserService = browserService;
            _obFileSystemService = obFileSystemService;
            _resourceIconsService = resourceIconsService;
        }

        public IEnumerable<ActionControlDescription> EnumerateActions(TreeNodeViewModel<INodeModel> item)
        {
            if (item == null) yield break;
            if (!_browserService.IsSupported()) yield break;
            if (item.Model.IsReadOnly) yield break;

            // The tuple reports whether the node wraps an object node model; only then is its Type
            // checked.
            var (bResult, bItem) = item.GetObjectNodeModel();
            if (bResult && bItem.Type != "Library" && bItem.Type != "LibraryCollection")
                yield return GetDeleteItem(item);
        }

        protected ActionControlDescription GetDeleteItem(TreeNodeViewModel<INodeModel> item)
        {
            // A fresh delete command is built for each call, bound to the node it was asked for.
            return new ButtonDescription
            {
                Label = Resources.Delete,
                Command = _obFileSystemService.CreateDeleteCommand(item),
                IconBrush = _resourceIconsService.GetBrushFromKey("StudioDeleteIcon"),
                AutomationId = "ObjectBrowser_Delete"
            };
        }
    }
}
