/*
 * Builds the action buttons shown for a node in the object browser tree. The dialog service
 * decides which kinds of action a node accepts, and this class turns each accepted kind into
 * ButtonDescription entries in a fixed order: indicate, record, add, edit, edit content. Each
 * button's command comes from the command factory and calls back into the dialog service. The node
 * is passed either as CommandParameter or through a closure. The constructor also builds one
 * shared add command, which subclasses can expose. Record buttons are built from the object
 * selections that the shell service reports as having a recorder.
 */
using System.Collections.Generic;
using UiPath.PackageExplorer.Core.Services;
using System.Linq;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Services.FindReferences;

namespace UiPath.Studio.ObjectBrowser.Services
{
    public class ObjectBrowserUiServiceBase : IObjectBrowserUiService
    {
        protected readonly IObjectBrowserShellService _browserService;
        protected readonly IObjectBrowserDialogService _objectBrowserDialogService;
        protected readonly ICommandFactory _commandFactory;
        protected readonly IFindObjectReferencesUiService _findObjectReferencesUiService;
        protected readonly IResourceIconsService _resourceIconsService;
        protected readonly IApplicationStateService _stateService;
        protected readonly IAsyncCommand<TreeNodeViewModel<INodeModel>> _addCommand;
        private readonly IOpenPackageManagerService _openPackageManagerService;

        public ObjectBrowserUiServiceBase(IObjectBrowserShellService browserService,
                                          IObjectBrowserDialogService objectBrowserDialogService,
                                          ICommandFactory commandFactory,
                                          IFindObjectReferencesUiService findObjectReferencesUiService,
                                          IResourceIconsService resourceIconsService,
                                          IApplicationStateService stateService,
                                          IOpenPackageManagerService openPackageManagerService)
        {
            _browserService = browserService;
            _objectBrowserDialogService = objectBrowserDialogService;
            _commandFactory = commandFactory;
            _findObjectReferencesUiService = findObjectReferencesUiService;
            _resourceIconsService = resourceIconsService;
            _stateService = stateService;
            _openPackageManagerService = openPackageManagerService;

            // This runs after every field has been assigned. GetAddCommand calls _commandFactory
            // straight away, and its lambdas read _objectBrowserDialogService later, when the
            // command is executed or its CanExecute is queried.
            _addCommand = GetAddCommand();
        }

        /// <summary>
        /// The shared add command differs from the per-type buttons in GetAddItems because it has
        /// no menu of child types: it always adds one type chosen from the node's children factory.
        /// </summary>
        private IAsyncCommand<TreeNodeViewModel<INodeModel>> GetAddCommand()
        {
            return _commandFactory.CreateTaskCommand<TreeNodeViewModel<INodeModel>>(
                item =>
                {
                    // GetObjectNodeModel returns a pair; only the model half (Item2) is used here.
                    var objectNodeModel = item.GetObjectNodeModel().Item2;
                    // When the factory offers several child types, the last one is used. For
                    // example, with types [A, B] the command adds B. When it offers none,
                    // LastOrDefault yields the default, and that is passed to Add unchanged.
                    var child = objectNodeModel.ChildrenFactory.GetChildTypes(objectNodeModel.Type).LastOrDefault();
                    return _objectBrowserDialogService.Add(item, child);
                },
                item =>
                {
                    // CanExecute is driven by the dialog service, so UI state bound to this
                    // command follows CanAdd for the node it is given.
                    return _objectBrowserDialogService.CanAdd(item);
                });
        }

        /// <summary>
        /// Virtual, so derived services can change or extend the action list. The result is a lazy
        /// iterator: none of the Accepts checks run until the caller enumerates it.
        /// </summary>
        public virtual IEnumerable<ActionControlDescription> EnumerateActions(TreeNodeViewModel<INodeModel> item)
        {
            var editActions = EnumerateEditActions(item);

            foreach (var action in editActions)
            {
                yield return action;
            }
        }

        /// <summary>
        /// The order of these checks fixes the order of the buttons. Each Accepts call runs only
        /// when enumeration reaches it, so a caller that stops early skips the later checks.
        /// </summary>
        private IEnumerable<ActionControlDescription> EnumerateEditActions(TreeNodeViewModel<INodeModel> item)
        {
            if (_objectBrowserDialogService.AcceptsIndicate(item))
            {
                foreach (var action in GetIndicateItems(item))
                {
                    yield return action;
                }
            }

            if (_objectBrowserDialogService.AcceptsRecord(item))
            {
                foreach (var action in GetRecordItems(item))
                {
                    yield return action;
                }
            }

            if (_objectBrowserDialogService.AcceptsAdd(item))
            {
                foreach (var action in GetAddItems(item))
                {
                    yield return action;
                }
            }

            if (_objectBrowserDialogService.AcceptsEdit(item))
            {
                yield return GetEditItem(item);
            }

            if (_objectBrowserDialogService.AcceptsEditContent(item))
            {
                yield return GetEditContentItem(item);
            }
        }

        private ActionControlDescription GetEditContentItem(TreeNodeViewModel<INodeModel> item)
        {
            (var isObjectNode, _) = item.GetObjectNodeModel();

            if (!isObjectNode)
            {
                throw new System.NotImplementedException();
            }

            // The command takes the node through CommandParameter, so the bound UI supplies the
            // same node when the button is pressed.
            return new ButtonDescription
            {
                Label = Resources.EditDescriptor,
                Command = _commandFactory.CreateTaskCommand<TreeNodeViewModel<INodeModel>>(d => _objectBrowserDialogService.EditContent(d)),
                CommandParameter = item,
                IconBrush = _resourceIconsService.GetBrushFromKey("ObjectBrowser_EditDescriptorIcon"),
            };
        }

        private ActionControlDescription GetHighlightItem(TreeNodeViewModel<INodeModel> item)
        {
            (var isObjectNode, _) = item.GetObjectNodeModel();

            if (!isObjectNode)
            {
                throw new System.NotImplementedException();
            }

            return new ButtonDescription
            {
                Label = Resources.Highlight,
                Command = _commandFactory.CreateTaskCommand<TreeNodeViewModel<INodeModel>>(d => _objectBrowserDialogService.Highlight(d)),
                CommandParameter = item,
                IconBrush = _resourceIconsService.GetBrushFromKey("HighlightIcon"),
            };
        }

        private IEnumerable<ActionControlDescription> GetIndicateItems(TreeNodeViewModel<INodeModel> item)
        {
            (var isObjectNode, _) = item.GetObjectNodeModel();

            if (!isObjectNode)
            {
                throw new System.NotImplementedException();
            }

            // If the localized Indicate string is null, the label becomes an empty string.
            yield return new ButtonDescription
            {
                Label = Resources.Indicate ?? "",
                Command = _commandFactory.CreateTaskCommand<TreeNodeViewModel<INodeModel>>(c => _objectBrowserDialogService.Indicate(c)),
                CommandParameter = item,
                IconBrush = _resourceIconsService.GetBrushFromKey("IndicateIcon")
            };
        }


        private IEnumerable<ActionControlDescription> GetRecordItems(TreeNodeViewModel<INodeModel> item)
        {
            var (isObjectNode, objectNodeModel) = item.GetObjectNodeModel();

            if (!isObjectNode)
            {
                throw new System.NotImplementedException();
            }

            // Starting from an empty sequence means node types other than App, Screen and Library
            // get no record buttons.
            IEnumerable<ObjectSelection> allSelections = Enumerable.Empty<ObjectSelection>();
            switch (objectNodeModel.Type)
            {
                case "App":
                case "Screen":
                    // App and Screen nodes only offer recorders whose SelectionName matches the
                    // selection stored on the node's object model.
                    allSelections = _browserService.GetAvailableObjectSelections().Where(s => s.HasRecorder && s.SelectionName == objectNodeModel.GetObjectModel().SelectionName);
                    break;
                case "Library":
                    // A Library node offers every selection that has a recorder, without any name
                    // filter.
                    allSelections = _browserService.GetAvailableObjectSelections().Where(s => s.HasRecorder);
                    break;
            }

            // One button is produced per matching selection. For example, two recorder-enabled
            // selections on a Library node give two Record buttons, each passing its own
            // SelectionName to Record.
            foreach (var entry in allSelections)
            {
                // The label uses the selection's RecordDisplayName when it is set, and otherwise
                // the generic Record text. The lambda's item is the command parameter, not the
                // enclosing method's item.
                yield return new ButtonDescription
                {
                    Label = entry.RecordDisplayName ?? Resources.Record,
                    Command = _commandFactory.CreateTaskCommand<TreeNodeViewModel<INodeModel>>(
                        item => _objectBrowserDialogService.Record(item, entry.SelectionName)),
                    CommandParameter = item,
                    IconBrush = _resourceIconsService.GetBrushFromKey("RecorderStartIcon")
                };
            }
        }

        protected IEnumerable<ActionControlDescription> GetAddItems(TreeNodeViewModel<INodeModel> item)
        {
            (var isObjectNode, var objectNodeModel) = item.GetObjectNodeModel();
            if (!isObjectNode)
            {
                throw new System.NotImplementedException();
            }

            // One button is produced per child type offered by the children factory. Each button
            // is labelled through the CreateObject format with the type's display name. All of
            // them share the AutomationId, and each is gated by CanAdd.
            foreach (var entry in objectNodeModel.ChildrenFactory.GetChildTypes(objectNodeModel.Type))
            {
                yield return new ButtonDescription
                {
                    Label = string.Format(Resources.CreateObject, entry.GetDisplayName()),
                    Command = _commandFactory.CreateTaskCommand<TreeNodeViewModel<INodeModel>>(
                        item => _objectBrowserDialogService.Add(item, entry),
                        item => _objectBrowserDialogService.CanAdd(item)),
                    CommandParameter = item,
                    IconBrush = _resourceIconsService.GetBrushFromKey("AddObjectIcon"),
                    AutomationId = "ObjectBrowser_CreateObject"
                };
            }
        }

        protected ActionControlDescription GetEditItem(TreeNodeViewModel<INodeModel> item)
        {
            (var isObjectNode, var objectNodeModel) = item.GetObjectNodeModel();

            if (!isObjectNode)
            {
                throw new System.NotImplementedException();
            }

            // The label formats EditObject with the node type's display name. Edit and CanEdit
            // capture item in parameterless lambdas, so this button sets no CommandParameter.
            return new ButtonDescription
            {
                Label = string.Format(Resources.EditObject, objectNodeModel.Type.GetDisplayName()),
                Command = _commandFactory.CreateTaskCommand(
                    () => _objectBrowserDialogService.Edit(item),
                    () => _objectBrowserDialogService.CanEdit(item)),
                IconBrush = _resourceIconsService.GetBrushFromKey("EditIcon"),
                AutomationId = "ObjectBrowser_Edit"
            };
        }

        private bool AreNuspecsImported(string filePath)
        {
            return !string.IsNullOrEmpty(filePath) && _openPackageManagerService.OpenPackageManagerCommand.CanExecute();
        }

    }
}
