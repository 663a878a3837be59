/*
 * Builds the Copy, Copy tree and Paste context-menu buttons for object-browser tree nodes and runs
 * the clipboard work behind them. EnumerateActions picks the buttons for a node and packs a
 * ClipboardCommandArgs as each button's CommandParameter. That argument holds the copy-paste
 * handler found by walking up the node's owners. The two commands are built once in the
 * constructor and shared by every button. When they run, their delegates pass the call on to that
 * handler, and they do nothing when no handler was found.
 */
using System.Collections.Generic;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Services.Interfaces;
using UiPath.Studio.ObjectBrowser.ViewModels;

namespace UiPath.Studio.ObjectBrowser.Services
{
    /// <summary>
    /// Parameter for both clipboard commands. It carries the handler found for the node, the nodes
    /// to copy, and whether their children go along; the paste path reads only the handler.
    /// </summary>
    internal class ClipboardCommandArgs
    {
        public IObjectTreeCopyPasteHandler ClipboardHandler { get; set; }
        public IEnumerable<object> ItemsToCopy { get; set; }

        public bool CopyChilds { get; set; }
    }

    internal class ObjectBrowserCopyPasteUiService : IObjectBrowserCopyPasteUiService
    {
        #region Image Locations
        private const string CopyImageUri = "CopyIcon";
        private const string PasteImageUri = "PasteIcon";
        #endregion

        /// <summary>
        /// Created once and reused for every node; what differs per node travels only in
        /// CommandParameter, so each button must be given its own args.
        /// </summary>
        protected readonly ICommandBase _copyClipboardCommand;
        protected readonly ICommandBase _pasteClipboardCommand;

        private readonly IResourceIconsService _resourceIconsService;

        public ObjectBrowserCopyPasteUiService(IResourceIconsService resourceIconsService, ICommandFactory commandFactory)
        {
            _resourceIconsService = resourceIconsService;

            _copyClipboardCommand = commandFactory.CreateCommand<ClipboardCommandArgs>(CopyClipboardExecute, CanCopyClipboard);
            _pasteClipboardCommand = commandFactory.CreateCommand<ClipboardCommandArgs>(PasteClipboardExecute, CanPasteClipboard);
        }

        public IEnumerable<ActionControlDescription> EnumerateActions(TreeNodeViewModel<INodeModel> item)
        {
            // Nodes that are not object nodes, and library collections, get no clipboard buttons
            // at all.
            if (!(item is ObjectNodeViewModel objectItem))
            {
                yield break;
            }

            if (objectItem is LibraryCollectionViewModel)
            {
                yield break;
            }

            // The two args share one handler and one item list and differ only in CopyChilds. Copy
            // gets copyCommandArgs (false) and Copy tree gets commandArgs (true). Paste also gets
            // commandArgs, but PasteClipboardExecute never reads CopyChilds.
            var commandArgs = new ClipboardCommandArgs
            {
                ClipboardHandler = GetClipboardHandler(objectItem.Owner),
                ItemsToCopy = new List<object> { objectItem },
                CopyChilds = true
            };
            var copyCommandArgs = new ClipboardCommandArgs
            {
                ClipboardHandler = commandArgs.ClipboardHandler,
                ItemsToCopy = commandArgs.ItemsToCopy,
                CopyChilds = false
            };

            // A library node gets only Paste; every other object node gets Copy, Copy tree and
            // Paste, in that order.
            if (!(objectItem is LibraryViewModel))
            {
                yield return CopyClipboardControlDescription(copyCommandArgs);
                yield return CopyTreeClipboardControlDescription(commandArgs);
            }

            yield return PasteClipboardControlDescription(commandArgs);
        }

        protected ActionControlDescription CopyClipboardControlDescription(object commandParameter = null)
        {
            return new ButtonDescription
            {
                IsEnabled = true,
                IsVisible = true,
                Label = Resources.Copy_ContextMenu_Header,
                Command = _copyClipboardCommand,
                CommandParameter = commandParameter,
                IconBrush = _resourceIconsService.GetBrushFromKey(CopyImageUri),
                AutomationId = "ObjectBrowser_Copy"
            };
        }

        protected ActionControlDescription CopyTreeClipboardControlDescription(object commandParameter = null)
        {
            return new ButtonDescription
            {
                IsEnabled = true,
                IsVisible = true,
                Label = Resources.CopyTree_ContextMenu_Header,
                Command = _copyClipboardCommand,
                CommandParameter = commandParameter,
                IconBrush = _resourceIconsService.GetBrushFromKey(CopyImageUri),
                AutomationId = "ObjectBrowser_CopyTree"
            };
        }

        protected ActionControlDescription PasteClipboardControlDescription(object commandParameter = null)
        {
            return new ButtonDescription
            {
                IsEnabled = true,
                IsVisible = true,
                Label = Resources.Paste_ContextMenu_Header,
                Command = _pasteClipboardCommand,
                CommandParameter = commandParameter,
                IconBrush = _resourceIconsService.GetBrushFromKey(PasteImageUri),
                AutomationId = "ObjectBrowser_Paste"
            };
        }

        /// <summary>
        /// Walks up the Owner chain until a node implements the handler and returns that node. For
        /// example, a screen under an app under a tree returns the tree, provided the tree
        /// implements it. If the root is passed without a match, the result is null.
        /// </summary>
        protected IObjectTreeCopyPasteHandler GetClipboardHandler(IOwnable<INodeModel> item)
        {
            if (item == null) return null;

            if (item is IObjectTreeCopyPasteHandler clipboardContainer) return clipboardContainer;

            return GetClipboardHandler(item.Owner);
        }

        private void CopyClipboardExecute(ClipboardCommandArgs args)
        {
            args.ClipboardHandler?.HandleCopyWithOptions(args.ItemsToCopy, args.CopyChilds);
        }

        /// <summary>
        /// A null handler makes both Can checks return false, so no handler means no enabled
        /// clipboard command.
        /// </summary>
        private bool CanCopyClipboard(ClipboardCommandArgs args)
        {
            return args.ClipboardHandler?.CanCopy() ?? false;
        }

        private void PasteClipboardExecute(ClipboardCommandArgs args)
        {
            args.ClipboardHandler?.HandlePaste();
        }

        private bool CanPasteClipboard(ClipboardCommandArgs args)
        {
            return args.ClipboardHandler?.CanPaste() ?? false;
        }
    }
}
