/*
 * Shows object-browser library sources as a tree of nodes and handles refreshing, search
 * filtering, drag and drop, copy and paste, and deletion for it. A refresh reads the visible
 * library sources and rebuilds the root library nodes only when their ids change; otherwise it
 * keeps the existing roots and syncs their children. After that it initializes every node, expands
 * the first level and applies the current filter. Menu actions come from the registered UI
 * services, while copy, paste, delete and edit are passed to the injected handler, file-system
 * service and dialog service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Shared.Threading;
using UiPath.Studio.App;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Desktop.TreeNodes.Models;
using UiPath.Studio.App.Search;
using UiPath.Studio.App.URL;
using UiPath.Studio.App.Desktop.Trees;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.Trees;
using UiPath.Studio.Contracts.MVVM;
using UiPath.Studio.Contracts.Search;
using UiPath.Studio.Contracts.State;
using UiPath.Studio.ObjectBrowser.Interfaces;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.ObjectBrowser.Services.Interfaces;
using UiPath.Studio.ObjectBrowser.ViewModels.Interfaces;
using UiPath.Studio.Shared;
using DnD = System.Windows.DragDrop;
using SDataObject = System.Windows.DataObject;
using LocalizationResources = UiPath.Studio.ObjectBrowser.LocalizationResources;
using Resources = UiPath.Studio.ObjectBrowser.LocalizationResources.Resources;
using UiPath.Studio.Contracts.MVVM.ViewModel;
using UiPath.Studio.Contracts.Desktop.MVVM;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    /// <summary>
    /// Both the single-node and multi-node tree callbacks are implemented here, and copy and paste
    /// are passed to a handler built around this same instance.
    /// </summary>
    public class ObjectTreeViewModelBase : GenericTreeViewModel<INodeModel>, IObjectTreeViewModel, IObjectTreeCopyPasteHandler
    {
        protected const string HelpFeatureKey = "ObjectBrowser";

        protected readonly ObjectTreeViewModelServices _services;
        private readonly IObjectBrowserFileSystemService _obFileSystemService;
        private readonly IApplicationStateService _stateService;
        private readonly IObjectTreeCopyPasteHandler _copyPasteHandler;

        protected readonly IDispatcherService _dispatcherService;
        /// <summary>
        /// Builds a node model from the children factory, an object model and an optional parent
        /// node model; CreateRootNodes passes null as the parent for library roots.
        /// </summary>
        protected readonly Func<IObjectBrowserChildrenFactory, ObjectModel, IObjectNodeModel, IObjectNodeModel> _objectNodeModelFactory;

        /// <summary>
        /// AddSingleSelectActions asks each service in this list for context-menu actions, in the
        /// order they are added in the constructor.
        /// </summary>
        protected readonly IList<IObjectBrowserUiService> _objectBrowserUiServices = new List<IObjectBrowserUiService>();
        protected readonly IList<IObjectBrowserMultiUiService> _objectBrowserMultiUiServices = new List<IObjectBrowserMultiUiService>();
        protected readonly IObjectBrowserShellService _browserService;
        protected readonly IObjectBrowserDialogService _objectBrowserDialogService;
        protected readonly IObjectBrowserChildrenFactory _objectBrowserChildrenFactory;
        /// <summary>
        /// Copied onto every view model this tree creates as ExtractAllowed; it stays false unless
        /// a subclass sets it.
        /// </summary>
        protected bool _canExtractFromThisTree;
        /// <summary>
        /// Set through TriggerRefresh(filter) and attached to each library model built by
        /// CreateRootNodes as IsVisibleChild.
        /// </summary>
        private Func<ObjectModel, bool> _filter;

        public ObjectTreeViewModelBase(ObjectTreeViewModelServices services) : base(services.CommandFactory)
        {
            _services = services;
            _browserService = services.BrowserService;
            _objectBrowserDialogService = services.DialogService;
            _objectBrowserChildrenFactory = services.ObjectBrowserChildrenFactory;
            _dispatcherService = services.DispatcherService;
            _obFileSystemService = services.FileSystemService;
            _stateService = services.StateService;
            _objectNodeModelFactory = services.NodeModelFactory;
            // The handler receives this view model, so the copy-paste members below forward to an
            // object that can call back into this tree.
            _copyPasteHandler = services.CopyPasteHandlerFactory(this);

            // The ContentChanged and PropertyChanged subscriptions and the RefreshCompleted
            // subscription below are removed again in Dispose.
            _browserService.ContentChanged += TriggerRefresh;
            _stateService.PropertyChanged += StateService_PropertyChanged;
            _objectBrowserUiServices.Add(services.ObjectBrowserUiService);
            _objectBrowserUiServices.Add(services.ObjectBrowserCopyPasteUiService);
            _objectBrowserUiServices.Add(services.ObjectBrowserDeleteUiService);
            _objectBrowserMultiUiServices.Add(services.ObjectBrowserDeleteMultiUiService);

            // Registering a fresh lock object for TreeItems on the dispatcher allows the
            // collection to be changed from background threads while it stays bound to the view.
            _dispatcherService.Invoke(() =>
            {
                BindingOperations.EnableCollectionSynchronization(TreeItems, new object());
            }, true);
            ObjectBrowserHelpViewModel = services.FirstTimeHelpService.GetFirstTimeHelpViewModel(HelpFeatureKey, UrlDefinitions.ObjectBrowserHelpUrlFormat);
            RefreshCompleted += ObjectTreeViewModelBase_RefreshCompleted;
        }

        public FirstTimeHelpViewModel ObjectBrowserHelpViewModel { get; private set; }

        /// <summary>
        /// True when no root node has children, and also when there are no roots at all, so a tree
        /// showing only empty libraries counts as empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                foreach (var item in TreeItems)
                {
                    if (item.Children.Any())
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Raises IsEmpty after Refresh so that bindings read the flag again.
        /// </summary>
        public void TriggerRefresh()
        {
            Refresh();

            OnPropertyChanged(nameof(IsEmpty));
        }

        /// <summary>
        /// Stores the filter before refreshing so that library nodes built during this refresh get
        /// it as IsVisibleChild.
        /// </summary>
        public void TriggerRefresh(Func<ObjectModel, bool> filter)
        {
            _filter = filter;
            TriggerRefresh();
        }

        /// <summary>
        /// StateService_PropertyChanged raises this property on any state change, because the value
        /// depends on AllowEditOperations.
        /// </summary>
        public bool IsReadOnly => !_stateService.AllowEditOperations;

        public void HandleCopy(IEnumerable<object> data)
        {
            _copyPasteHandler.HandleCopy(data);
        }

        public void HandleCopyWithOptions(IEnumerable<object> data, bool copyChilds)
        {
            _copyPasteHandler.HandleCopyWithOptions(data, copyChilds);
        }

        public bool CanCopy()
        {
            return _copyPasteHandler.CanCopy();
        }

        public Task<bool> HandlePaste()
        {
            return _copyPasteHandler.HandlePaste();
        }

        public bool CanPaste()
        {
            return _copyPasteHandler.CanPaste();
        }

        /// <summary>
        /// Offers each object to the target in turn and awaits each accepted copy before moving on;
        /// objects the target refuses are skipped, and a null target does nothing.
        /// </summary>
        public async Task CopyObjects(ObjectModel[] copyNodes, LibrarySourceModel source, IObjectBrowserNodeViewModel targetNode, bool copyChilds = true)
        {
            if (targetNode == null)
            {
                return;
            }

            foreach (var node in copyNodes)
            {
                if (targetNode.CanAcceptObject(node, source))
                {
                    await targetNode.AcceptObject(node, source, copyChilds);
                }
            }
        }

        public virtual string SearchHint => LocalizationResources.Resources.SearchBar_Hint;

        /// <summary>
        /// When no dragged node can start a drag, the base single-drag handling runs instead of
        /// returning None.
        /// </summary>
        public DragDropEffects OnBeginMultiDrag(IEnumerable<object> draggedObjectViewModels, IDataObject draggedDataObject)
        {
            var dragDropEffect = ProcessDraggedObjectViewModels(draggedObjectViewModels, draggedDataObject);
            return dragDropEffect == DragDropEffects.None
                ? base.OnBeginDrag(draggedObjectViewModels, draggedDataObject)
                : dragDropEffect;
        }

        /// <summary>
        /// The source of the first draggable node is used for the whole selection. The node array
        /// is always stored under "RawObjectDragKey". A single node from a non-machine source is
        /// also prepared as an activity drag, while a multiple selection or a machine-source node
        /// gets only the "Source" entry and a Move effect.
        /// </summary>
        private DragDropEffects ProcessDraggedObjectViewModels(IEnumerable<object> draggedObjectViewModels, IDataObject draggedDataObject)
        {
            // This query is lazy, so Any, FirstOrDefault, ToArray and Count each run CanBeginDrag
            // again.
            IEnumerable<IObjectBrowserNodeViewModel> enabledDragDraggedObjects = draggedObjectViewModels?
                .OfType<IObjectBrowserNodeViewModel>()?
                .Where(o => o.CanBeginDrag());
            if (enabledDragDraggedObjects?.Any() != true)
            {
                return DragDropEffects.None;
            }

            var singleEnableDraggedObject = enabledDragDraggedObjects.FirstOrDefault();
            var source = singleEnableDraggedObject?.ObjectNodeModel?.Source;
            if (source == null)
            {
                return DragDropEffects.None;
            }

            // Stored before the branch so that OnMultiDragOver and OnMultiDrop can read the nodes
            // on either path.
            draggedDataObject.SetData("RawObjectDragKey", enabledDragDraggedObjects.ToArray());

            if (enabledDragDraggedObjects.Count() == 1 && !_browserService.IsMachineSource(source))
            {
                PrepareDragDropDataForActivities(singleEnableDraggedObject, draggedDataObject);
                singleEnableDraggedObject.SetDragDropData(draggedDataObject);
                // The activity notification runs without being awaited, so the drag effect returns
                // right away.
                NotifyActivitiesAboutDrag(singleEnableDraggedObject).DoNotAwait();
                return DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link;
            }

            // copy/paste and move/paste due to the fact that we want to be able to paste
            // the copied selection items in the activities panel (toolbox); but we don't
            // want to be able to drop the copied items in the workflow designer thus creating
            // a paste action instead of a drag/drop action
            draggedDataObject.SetData("Source", source);
            return DragDropEffects.Move;
        }

        /// <summary>
        /// Within this class, "Source" is set only on the multi-node or machine-source path, so a
        /// drag that lacks it is refused even when "RawObjectDragKey" is present.
        /// </summary>
        public DragDropEffects OnMultiDragOver(IDataObject draggedDataObject, object targetElementViewModel)
        {
            if (!_stateService.AllowFileOperations)
                return DragDropEffects.None;

            var objectsToMove = draggedDataObject.GetData("RawObjectDragKey") as IObjectBrowserNodeViewModel[];
            var source = draggedDataObject.GetData("Source") as LibrarySourceModel;

            if (!(targetElementViewModel is IObjectBrowserNodeViewModel targetNode) ||
                source == null ||
                objectsToMove?.Any() != true ||
                !targetNode.CanAcceptDrop(draggedDataObject))
            {
                return DragDropEffects.None;
            }

            return DragDropEffects.Move;
        }


        /// <summary>
        /// Needs the node array and a node target but, unlike OnMultiDragOver, does not read
        /// "Source"; AcceptDrop is called without waiting for it, and the method returns a
        /// completed task.
        /// </summary>
        public Task OnMultiDrop(IDataObject draggedDataObject, object targetElementViewModel)
        {
            if (!_stateService.AllowFileOperations || draggedDataObject == null)
            {
                return Task.CompletedTask;
            }

            if (draggedDataObject.GetData("RawObjectDragKey") is IObjectBrowserNodeViewModel[] raw &&
                raw.Any() &&
                targetElementViewModel is IObjectBrowserNodeViewModel objectToDrop)
            {
                objectToDrop.AcceptDrop(draggedDataObject);
            }

            return Task.CompletedTask;
        }

        public override void OnEndDrag(IDataObject draggedDataObject)
        {
            _browserService.TriggerEndObjectDrag();
        }

        protected virtual void PrepareDragDropDataForActivities(IObjectBrowserNodeDragEvents node, IDataObject data)
        {
            node.StartSetDragDropContent(data);
        }

        /// <summary>
        /// Fetches the node's content from its source and reference, then announces the drag with
        /// the node's type and the content names.
        /// </summary>
        protected virtual async Task NotifyActivitiesAboutDrag(IObjectBrowserNodeViewModel node)
        {
            if (node == null)
            {
                return;
            }

            var contents = await _browserService.GetContentAsync(node.ObjectNodeModel.Source, node.ObjectNodeModel.Reference);
            _browserService.TriggerBeginObjectDrag(node.ObjectNodeModel.Type, contents.Select(a => a.Name).ToArray());
        }

        /// <summary>
        /// IsLoading is reset on both exit paths.
        /// </summary>
        public override async Task OnRefresh()
        {
            IsLoading = true;

            try
            {
                // The boolean check is evaluated first, so PopulateNodes runs only when the
                // browser service is supported.
                if (!_browserService.IsSupported() || !PopulateNodes())
                {
                    // Clearing the stored sources makes SourcesChanged report a change on the next
                    // refresh, so the roots are rebuilt instead of reusing the cleared list.
                    _previousSources = null;
                    TreeItems.Clear();
                    UpdateFilterResults();
                    TriggerRefreshCompleted();

                    IsLoading = false;

                    return;
                }
            }
            catch (Exception e)
            {
                // An exception here is only traced; the refresh then goes on to initialize
                // whatever nodes TreeItems still holds.
                System.Diagnostics.Trace.TraceInformation(e.ToString());
            }

            await InitializeNodesAsync();
            // Expand libraries node.
            ExpandNodes(1);

            FilterItems();
            TriggerRefreshCompleted();
            IsLoading = false;
        }

        private IEnumerable<LibrarySourceModel> _previousSources;

        /// <summary>
        /// Checks whether the library sources differ from the ones of the previous call.
        /// </summary>
        protected bool SourcesChanged(IEnumerable<LibrarySourceModel> sources)
        {
            var prev = _previousSources;
            _previousSources = sources;
            return prev == null
                || sources.Count() != prev.Count()
                || !sources.Zip(prev, (a, b) => a?.Id == b?.Id).All(a => a);
        }

        /// <summary>
        /// Returns false when no visible sources exist, which makes OnRefresh clear the tree.
        /// Otherwise the roots are replaced only when the sources changed, and every root then
        /// syncs its child view models recursively through CreateNode.
        /// </summary>
        protected virtual bool PopulateNodes()
        {
            LibrarySourceModel[] libraries = GetLibrarySources();
            if (libraries == null || libraries.Length == 0)
            {
                IsLoading = false;
                return false;
            }

            if (SourcesChanged(libraries))
            {
                var items = CreateRootNodes(libraries, null);

                TreeItems.Clear();
                TreeItems.AddRange(items);
            }

            foreach (var item in TreeItems)
            {
                item.SyncChildrenDepthFirst(CreateNode, recursive: true);
            }
            return true;
        }

        protected virtual LibrarySourceModel[] GetLibrarySources()
        {
            return _browserService.GetLibrarySources().Where(s => s.IsVisible).ToArray();
        }

        /// <summary>
        /// Each source gets a "Library" object model named after its display name, and the matching
        /// view model starts expanded and is owned by this tree. Select is lazy, so the view models
        /// are created only when the result is enumerated, for example by TreeItems.AddRange.
        /// </summary>
        protected IEnumerable<ObjectNodeViewModel> CreateRootNodes(IEnumerable<LibrarySourceModel> sources, TreeNodeViewModel<INodeModel> parent = null)
        {
            return sources.Select(source =>
            {
                var objectModel = new ObjectModel
                {
                    Type = "Library",
                    Name = source.DisplayName
                };

                var library = _objectNodeModelFactory(_objectBrowserChildrenFactory, objectModel, null);
                library.IsVisibleChild = _filter;
                library.Source = source;

                var vm = CreateVMNodeByType(parent, library);
                vm.ExtractAllowed = _canExtractFromThisTree;
                vm.Owner = this;
                vm.IsExpanded = true;
                return vm;
            });
        }

        protected override void AddSingleSelectActions(TreeNodeViewModel<INodeModel> item)
        {
            foreach (var uiService in _objectBrowserUiServices)
            {
                _contextMenuManager.AddMenuActions(uiService.EnumerateActions(item));
            }
        }

        protected override void AddMultiSelectActions(IEnumerable<TreeNodeViewModel<INodeModel>> items)
        {
            foreach (var multiUiService in _objectBrowserMultiUiServices)
            {
                _contextMenuManager.AddMenuActions(multiUiService.EnumerateActions(items));
            }
        }

        /// <summary>
        /// A null model or any model that is not an IObjectNodeModel ends in NotSupportedException.
        /// Before that, a non-null model's child collection is registered for synchronization on
        /// the dispatcher.
        /// </summary>
        protected override TreeNodeViewModel<INodeModel> OnCreateViewModel(INodeModel model, TreeNodeViewModel<INodeModel> parentViewModel)
        {
            if (model != null)
            {
                _dispatcherService.Invoke(() =>
                {
                    //auto refresh logic needs Model.AddOrUpdateChild.
                    //below code would enable this operations from bg threads
                    BindingOperations.EnableCollectionSynchronization(model.GetChildren(false), new object());
                },
                true);
            }

            TreeNodeViewModel<INodeModel> vm = null;

            if (model is IObjectNodeModel nodeModel)
            {
                var viewModel = CreateVMNodeByType(parentViewModel, nodeModel);
                viewModel.ExtractAllowed = _canExtractFromThisTree;

                vm = viewModel;
            }
            else
            {
                throw new NotSupportedException();
            }

            //Since we share the TreeNodeViewModel[] items which may be used by different views,
            // the 'Owner' property is set on creation as to be contextualized for this particular tree
            vm.Owner = this;
            return vm;
        }

        /// <summary>
        /// IsLoading stays true while the base expands every node.
        /// </summary>
        protected override void OnExpandAll()
        {
            IsLoading = true;
            base.OnExpandAll();
            IsLoading = false;
        }

        /// <summary>
        /// Passed to the App view model factory; this class always returns false, and subclasses
        /// can override it.
        /// </summary>
        public virtual bool ShowAllVersions
        {
            get { return false; }
        }

        /// <summary>
        /// Creates a VM for the node, based on its type
        /// </summary>
        /// <param name="parent">the parent view model node</param>
        /// <param name="model">the model we used to create the VM</param>
        protected ObjectNodeViewModel CreateVMNodeByType(TreeNodeViewModel<INodeModel> parent, IObjectNodeModel model)
        {
            var type = model.Type;

            ObjectNodeViewModel vm;

            switch (type)
            {
                case "App":
                    vm = _services.ViewModelFactories.App(parent, model, ShowAllVersions);
                    break;
                case "AppVersion":
                    vm = _services.ViewModelFactories.AppVersion(parent, model);
                    break;
                case "Screen":
                    vm = _services.ViewModelFactories.Screen(parent, model);
                    break;
                case "Library":
                    vm = _services.ViewModelFactories.Library(model);
                    break;
                case "Element":
                default:
                    vm = _services.ViewModelFactories.Element(parent, model);
                    break;
            }

            return vm;
        }

        protected virtual LibrarySourceModel GetSourceModelOnAdd()
        {
            return _browserService.GetLocalSource();
        }

        /// <summary>
        /// Detaches the three handlers added in the constructor so that the services no longer hold
        /// on to this instance.
        /// </summary>
        public void Dispose()
        {
            _browserService.ContentChanged -= TriggerRefresh;
            _stateService.PropertyChanged -= StateService_PropertyChanged;
            RefreshCompleted -= ObjectTreeViewModelBase_RefreshCompleted;
        }

        /// <summary>
        /// A null predicate leaves the selection as it is, while a predicate with no match sets
        /// SelectedItem to null.
        /// </summary>
        public void SelectNode(Func<INodeModel, bool> predicate)
        {
            if (predicate == null)
            {
                return;
            }

            SelectedItem = FindNodes(TreeItems, predicate).FirstOrDefault();
        }

        /// <summary>
        /// Keeps a node that the base search accepts; otherwise only element nodes get the extra
        /// fuzzy match, and any other node type is rejected.
        /// </summary>
        protected override bool FilterBySearchString(TreeNodeViewModel<INodeModel> node)
        {
            if (base.FilterBySearchString(node))
            {
                return true;
            }
            if (node is ElementViewModel elementVm)
            {
                return IsMatching(elementVm, _searchString, out _);
            }
            return false;
        }

        /// <summary>
        /// Matches the raw search string against the display name, and the search with whitespace
        /// stripped against both the taxonomy type and its display name. The searchOptions
        /// parameter is not passed on; the call uses DescriptionNotSupported together with fixed
        /// thresholds.
        /// </summary>
        private bool IsMatching(ElementViewModel elementVm, string searchString, out double relevance, SearchOptions searchOptions = SearchOptions.NoSearchOptions)
        {
            var strippedSearch = searchString?.StripWhitespaces();
            var taxonomyType = elementVm.ObjectNodeModel.GetObjectModel()?.TaxonomyType;

            var displayTaxonomyType = TaxonomyUtils.GetObjectTypeDisplayName(taxonomyType);

            return
                FuzzySearch.HasFuzzyMatch(new[]
                {
                    (elementVm.DisplayName, searchString, true),
                    (taxonomyType, strippedSearch, true),
                    (displayTaxonomyType, strippedSearch, true),
                }, out relevance, SearchOptions.DescriptionNotSupported, 0.89, 0.8);
        }

        /// <summary>
        /// Walks the tree depth first in pre-order, yielding a parent before its descendants, and
        /// does so lazily, so FirstOrDefault stops at the first match.
        /// </summary>
        private IEnumerable<TreeNodeViewModel<INodeModel>> FindNodes(IEnumerable<TreeNodeViewModel<INodeModel>> nodes, Func<INodeModel, bool> predicate)
        {
            foreach (var node in nodes)
            {
                if (predicate(node.Model))
                {
                    yield return node;
                }

                foreach (var treeNode in FindNodes(node.Children, predicate))
                {
                    yield return treeNode;
                }
            }
        }

        /// <summary>
        /// Deletion is queued on the dispatcher and not awaited, so the method returns before the
        /// item is removed.
        /// </summary>
        protected override void OnDeleteItem(TreeNodeViewModel<INodeModel> item)
        {
            if (!_obFileSystemService.CanDelete(item))
            {
                return;
            }

            _dispatcherService.BeginInvokeAsync(async () =>
            {
                await _obFileSystemService.DeleteAsync(item, true);
            });
        }

        /// <summary>
        /// Opens the edit dialog only when the dialog service allows editing the item; otherwise
        /// nothing happens.
        /// </summary>
        protected override void OnRenameItem(TreeNodeViewModel<INodeModel> item)
        {
            if (_objectBrowserDialogService.CanEdit(item))
            {
                _objectBrowserDialogService.Edit(item);
            }
        }

        private void StateService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(IsReadOnly));
        }

        private void ObjectTreeViewModelBase_RefreshCompleted(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(IsEmpty));
        }

        /// <summary>
        /// Initializes the nodes one after another. A failure in one node is traced and the loop
        /// moves on, while the outer catch covers failures while enumerating GetAllNodes itself.
        /// </summary>
        public async Task InitializeNodesAsync()
        {
            try
            {
                foreach (var item in GetAllNodes())
                {
                    try
                    {
                        await item.InitializeAsync();
                    }
                    catch (Exception e)
                    {
                        e.Trace("OnRefresh");
                    }
                }
            }
            catch (Exception e)
            {
                e.Trace("OnRefresh");
            }
        }

        public void ExecuteItems(IEnumerable<object> items, object context = null) { }

        /// <summary>
        /// Cast is lazy, so an item that is not a tree node view model throws once CanMultiDelete
        /// enumerates the sequence. When deletion is allowed, it is queued on the dispatcher
        /// without being awaited.
        /// </summary>
        public void DeleteItems(IEnumerable<object> items)
        {
            var itemsToDelete = items.Cast<TreeNodeViewModel<INodeModel>>();

            if (!_obFileSystemService.CanMultiDelete(itemsToDelete))
            {
                return;
            }

            _dispatcherService.BeginInvokeAsync(async () =>
            {
                await _obFileSystemService.MultiDeleteAsync(itemsToDelete);
            });
        }
    }
}
