/*
 * Offers a Delete button for a multi-selection of object browser tree nodes. EnumerateActions
 * yields that one button when the selection has no null entries, the shell service reports
 * support, no node is read-only, and every node maps to an object node model whose type is neither
 * Library nor LibraryCollection. Otherwise it yields nothing. The button's command is the file
 * system service's multi-delete command for the same items.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.Interfaces;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.LocalizationResources;

namespace UiPath.Studio.ObjectBrowser.Services.MultiUiServices
{
    public class ObjectBrowserDeleteMultiUiService : IObjectBrowserDeleteMultiUiService
    {
        #region Fields

        private readonly IObjectBrowserShellService _browserShellService;
        private readonly IObjectBrowserFileSystemService _obFileSystemService;
        private readonly IResourceIconsService _resourceIconsService;

        #endregion

        #region Constructors

        public ObjectBrowserDeleteMultiUiService(IObjectBrowserShellService browserShellService, IObjectBrowserFileSystemService obFileSystemService, IResourceIconsService resourceIconsService)
        {
            _browserShellService = browserShellService;
            _obFileSystemService = obFileSystemService;
            _resourceIconsService = resourceIconsService;
        }

        #endregion

        #region API

        public IEnumerable<ActionControlDescription> EnumerateActions(IEnumerable<TreeNodeViewModel<INodeModel>> items)
        {
            // Because this is an iterator, these checks run when the caller enumerates the result,
            // not when the method is called.
            if (items == null || items.Any(item => item == null))
                yield break;

            if (!_browserShellService.IsSupported())
                yield break;

            if (items.Any(item => item.Model.IsReadOnly))
                yield break;

            // Item2 is read only after Item1 is true, so non-object nodes short-circuit to false;
            // a selection with one Library node yields no button, while an empty selection passes
            // All and yields it.
            if (items.Select(item => item.GetObjectNodeModel()).ToList().All(n => n.Item1 && n.Item2.Type != "Library" && n.Item2.Type != "LibraryCollection"))
                yield return GetDeleteMultiItems(items);
        }

        /// <summary>
        /// Builds the button with the localized Delete label, the icon brush looked up by key and a
        /// fixed automation id; its command covers exactly the items passed in.
        /// </summary>
        protected ActionControlDescription GetDeleteMultiItems(IEnumerable<TreeNodeViewModel<INodeModel>> items)
        {
            var button = new ButtonDescription
            {
                Label = LocalizationResources.Resources.Delete,
                Command = _obFileSystemService.CreateMultiDeleteCommand(items),
                IconBrush = _resourceIconsService.GetBrushFromKey("StudioDeleteIcon"),
                AutomationId = "ObjectBrowser_Delete"
            };
            return button;
        }

        #endregion
    }
}
