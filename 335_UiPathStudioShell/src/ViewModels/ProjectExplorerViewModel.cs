/*
 * Mirrors the currently open project's item hierarchy as a tree of nodes, hides nodes through
 * user-selectable project filters, and passes selection, drag-and-drop, copy/paste, delete and
 * context-menu actions to services registered on the project service. Opening a project builds
 * filter view models from saved settings and then rebuilds the tree. Closing a project saves the
 * filter states and empties the tree. Each refresh renews a cancellation source, waits for the
 * project's file system enumerator, syncs children depth-first with a node cap, re-applies
 * filters, marks the entry point, and then starts icon and badge updates in the background. A
 * counter lets callers suspend refreshes, for example while a multi-file delete is running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Shared;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Shared.Threading;
using UiPath.Shared.Extensions;
using UiPath.Studio.Shell.ViewModels.Project;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.App.Desktop.ProjectItems.ViewModels;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Desktop.Trees;
using UiPath.Studio.App.Desktop.Trees.TreeNodes;
using UiPath.Studio.App.Dispose;
using UiPath.Studio.App.FileSystem.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.Trees;
using UiPath.Studio.Contracts.FileSystem;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.Contracts.MVVM.ViewModel;
using UiPath.Studio.Shared;
using UiPath.Studio.Shared.Interfaces;
using UiPath.Studio.Shell.Configuration;
using UiPath.Studio.Shell.FileDiff;
using UiPath.Studio.Shell.Services.Interfaces;
using UiPath.Studio.Shell.Settings;
using UiPath.Studio.Shell.Utilities;
using UiPath.Studio.Shell.ViewModels.InfoBar;
using UiPath.Studio.App.Desktop.TreeNodes.Models;

namespace UiPath.Studio.Shell.ViewModels
{
    /// <summary>
    /// Tree view model whose node models are project items; it serves both as the project explorer
    /// tree and as a files tree for drag, drop and clipboard callers.
    /// </summary>
    public class ProjectExplorerViewModel : GenericTreeViewModel<IProjectItem>, ITreeProjectExplorer, IFilesTreeViewModel
    {
        private readonly IProjectService _projectService;
        private readonly IDocumentService _documentService;
        private readonly IApplicationStateService _stateService;
        private readonly IShellDialogService _dialogService;
        private readonly IOutputLoggerService _outputLoggerService;
        private readonly IAppLauncherService _appLauncherService;
        private readonly IServiceLocator _serviceLocator;
        private readonly ITreeClipboardCopyPasteHandler _copyPasteHandler;
        private readonly Func<ProjectSettingsViewModel> _projectSettingsViewModelFactory;
        /// <summary>
        /// Wrapped in Lazy so the registry lookup is not made at construction but on the first
        /// drag, drop or copy call that reads Value.
        /// </summary>
        private readonly Lazy<IEnumerable<IProjectExplorerTreeMultiDragEvents>> _registeredDragDropHandlers;

        private readonly IProjectExplorerFilterService _projectExplorerFilterService;
        /// <summary>
        /// Nesting counter: each SuspendRefresh call adds one and its returned disposable takes one
        /// away, so refresh stays blocked until every suspension has been released.
        /// </summary>
        private int _suspendRefreshCount;
        /// <summary>
        /// Holds the single suspension taken for a multi-file operation, from its starting event
        /// until its completed event.
        /// </summary>
        private IDisposable _multipleFilesRefreshSuspend;
        private bool _hasAvailableFilters;
        private TreeNodeViewModel<IProjectItem> _root;
        /// <summary>
        /// Replaced on every refresh; its token goes to the background overlay pass, so starting a
        /// new refresh cancels the previous pass.
        /// </summary>
        private CancellationTokenSource _refreshCts = new CancellationTokenSource();

        public event EventHandler<ProjectItemDragEventArgs> ProjectItemDragged;

        public ObservableCollection<ProjectExplorerFilterViewModel> ProjectFilters { get; } = new();

        public ProjectExplorerViewModel(
            IDocumentService documentService,
            IProjectService projectService,
            Func<IProjectUIService> getProjectUiService,
            IExtendedFileSystem extendedFileSystem,
            IApplicationStateService stateService,
            IShellDialogService shellDialogService,
            IOutputLoggerService outputLoggerService,
            IAppLauncherService appLauncherService,
            IShellProjectItemUiService shellProjectItemUiService,
            ICompareProjectItemsUiService compareProjectItemUiService,
            IServiceLocator serviceLocator,
            UiPath.Studio.App.Desktop.MVVM.Commands.ICommandFactory commandFactory,
            IFileSystemItemUiService fileSystemItemUiService,
            IFileSystemMultiItemUiService fileSystemMultiItemUiService,
            ITreeClipboardCopyPasteItemUiService copyPasteItemUiService,
            ITreeClipboardCopyPasteMultiItemUiService copyPasteMultiItemUiService,
            IFileSystemMultiDeleteService fileSystemMultiDeleteService,
            Func<ProjectSettingsViewModel> projectSettingsViewModelFactory,
            ProjectExplorerPasteHandler.Factory copyPasteHandlerFactory,
            IProjectExplorerFilterService projectExplorerFilterService,
            IBusyService busyService
            ) : base(commandFactory)
        {
            _projectService = projectService;
            _documentService = documentService;
            _stateService = stateService;
            _dialogService = shellDialogService;
            _outputLoggerService = outputLoggerService;
            _appLauncherService = appLauncherService;
            _serviceLocator = serviceLocator;
            // The paste handler is built around this view model, and HandlePaste, CanPaste,
            // HandleCopy and CanCopy all delegate to it.
            _copyPasteHandler = copyPasteHandlerFactory(this);
            _projectSettingsViewModelFactory = projectSettingsViewModelFactory;
            _projectExplorerFilterService = projectExplorerFilterService;

            // Project lifecycle events drive the tree: opened and updated both lead to ReloadTree,
            // and closed clears the tree and filters.
            _projectService.ProjectOpened += ProjectService_ProjectOpened;
            _projectService.ProjectClosed += ProjectService_ProjectClosed;
            _projectService.ProjectUpdated += ProjectServiceProjectUpdated;
            ((IApplicationStateService)_stateService).PropertyChanged += StateServicePropertyChanged;
            _documentService.DocumentCreated += DocumentServiceDocumentCreated;
            _documentService.ActiveDocumentChanged += DocumentService_ActiveDocumentChanged;

            OpenProjectFolderCommand = commandFactory.CreateCommand(OnOpenProjectFolder, CanOpenProjectFolder).WithAnalytics("OpenProjectFolder");
            OpenProjectSettingsCommand = commandFactory.CreateTaskCommand(OpenProjectSettings).WithAnalytics("OpenProjectSetttings", isPageLoadEvent: true);
            SyncWithActiveDocumentCommand = commandFactory.CreateCommand(SyncWithActiveDocument, CanSyncActiveDocument).WithAnalytics("SyncWithActiveDocument");

            // Register our known automation IProjectItem (or IModel) level view model action infos
            _projectService.RegisterService<IActionUiService<IProjectItem>>(compareProjectItemUiService);
            // Two services are registered for single-node actions and two for multi-node actions;
            // the Get...Services overrides below return every registered service of a type, so
            // each contributes context-menu entries.
            _projectService.RegisterService<IActionUiService<TreeNodeViewModel<IProjectItem>>>(fileSystemItemUiService, ServicePriority.Default);
            _projectService.RegisterService<IActionUiService<IEnumerable<TreeNodeViewModel<IProjectItem>>>>(fileSystemMultiItemUiService, ServicePriority.Default);
            _projectService.RegisterService<IActionUiService<TreeNodeViewModel<IProjectItem>>>(copyPasteItemUiService, ServicePriority.Default);
            _projectService.RegisterService<IActionUiService<IEnumerable<TreeNodeViewModel<IProjectItem>>>>(copyPasteMultiItemUiService, ServicePriority.Default);
            _projectService.RegisterService<IActionUiService<IProjectItem>>(shellProjectItemUiService, ServicePriority.Default);
            // DeleteItems consults every service registered under this interface.
            _projectService.RegisterService<IProjectExplorerMultiDeleteService>(fileSystemMultiDeleteService, ServicePriority.Default);
            _registeredDragDropHandlers = new(() => _projectService.EnumerateRegisteredServices<IProjectExplorerTreeMultiDragEvents>());

            // Multi-delete start and completion events suspend and release refresh so the tree is
            // not rebuilt once per deleted file.
            AttachFileSystemBehaviorEvents(fileSystemMultiItemUiService);

            // Puts the project filter at index zero of the inherited Filters list, ahead of any
            // entries already in it.
            Filters.Insert(0, ApplyProjectFilters);

            new ProjectEditDeniedBehavior(
                    this,
                    getProjectUiService,
                    _projectService,
                    extendedFileSystem,
                    commandFactory,
                    busyService)
                .Attach();
        }

        /// <summary>
        /// Runs when any filter's properties change, such as a checkbox toggle; the active-count
        /// badge is re-raised and filtering runs again with the new states.
        /// </summary>
        private void ProjectFilter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(ActiveFilterCount));
            FilterItems();
        }

        private void AttachFileSystemBehaviorEvents(IFileSystemMultiItemBehaviorEvents behaviorEvents)
        {
            behaviorEvents.OnMultiDeleteStarting += OnMultipleFilesOperationStarting;
            behaviorEvents.OnMultiDeleteCompleted += OnMultipleFilesOperationCompleted;
        }

        /// <summary>
        /// Only the first starting event takes a suspension; later starting events before
        /// completion do not stack, so one completed event is enough to release it.
        /// </summary>
        private void OnMultipleFilesOperationStarting(object sender, EventArgs e)
        {
            if (_multipleFilesRefreshSuspend == null)
            {
                _multipleFilesRefreshSuspend = SuspendRefresh();
            }
        }

        /// <summary>
        /// Releasing only lowers the counter and does not run a refresh by itself. Clearing the
        /// field lets the next multi-file operation take a new suspension.
        /// </summary>
        private void OnMultipleFilesOperationCompleted(object sender, EventArgs e)
        {
            _multipleFilesRefreshSuspend?.Dispose();
            _multipleFilesRefreshSuspend = null;
        }

        private async Task OpenProjectSettings()
        {
#pragma warning disable CS0618 // Type or member is obsolete
            await using var projectSettingsViewModel = _projectSettingsViewModelFactory();
#pragma warning restore CS0618 // Type or member is obsolete
            _dialogService.ShowProjectSettingsDialog(projectSettingsViewModel);
        }

        /// <summary>
        /// The panel is not activated here, so creating a document selects its file in the tree
        /// without moving focus away from the current view.
        /// </summary>
        private void DocumentServiceDocumentCreated(object sender, DocumentEventArgs e)
        {
            RefreshCommand.Execute(null);

            // just to protect the FocusPath call from crashing since sometimes, when triggering
            // OnRefresh() => SyncChildren() the new document may be added in the syncChildren's ToList call
            SelectedItem = null;
            FocusPath(e.Document.FilePath, false);
        }

        /// <summary>
        /// Only a change to or from no document can flip CanSyncActiveDocument, so switching
        /// between two open documents skips re-raising CanExecuteChanged.
        /// </summary>
        private Task DocumentService_ActiveDocumentChanged(object sender, ChangeEventArgs<IDocument> args)
        {
            if (args.NewValue != null && args.OldValue != null)
            {
                return Task.CompletedTask;
            }

            SyncWithActiveDocumentCommand.RaiseCanExecuteChanged();

            return Task.CompletedTask;
        }

        public TreeNodeViewModel<IProjectItem> Root
        {
            get => _root;
            private set => SetIfChanged(value, ref _root, nameof(Root));
        }

        public Command SyncWithActiveDocumentCommand { get; }

        public Command OpenProjectFolderCommand { get; }

        public TaskCommand OpenProjectSettingsCommand { get; }

        /// <summary>
        /// True while at least one suspension from SuspendRefresh is still outstanding.
        /// </summary>
        public bool IsRefreshSuspended => _suspendRefreshCount > 0;

        /// <summary>
        /// Notifies only when the value actually changes; FilterProjectItem reads this flag to
        /// decide whether to filter at all.
        /// </summary>
        public bool HasAvailableFilters
        {
            get => _hasAvailableFilters;
            set
            {
                if (value != _hasAvailableFilters)
                {
                    _hasAvailableFilters = value;
                    OnPropertyChanged("HasAvailableFilters");
                }
            }
        }

        /// <summary>
        /// Recomputed on each read, so every place that changes filters raises PropertyChanged for
        /// it by hand.
        /// </summary>
        public int ActiveFilterCount => GetActiveFilterCount();

        /// <summary>
        /// Focuses a path and also activates the panel.
        /// </summary>
        public bool FocusPath(string path)
        {
            return FocusPath(path, true);
        }

        public bool FocusPath(string path, bool activatePanel)
        {
            return FocusPaths(new[] { path }, activatePanel);
        }

        /// <summary>
        /// Scans a snapshot of all nodes and matches file, folder or root project items whose
        /// Location equals any given path, ignoring case; for example "C:\P\Main.xaml" matches a
        /// node located at "c:\p\main.xaml". Every match gets IsSelected set and its ancestors
        /// expanded. Returns true when at least one node matched.
        /// </summary>
        public bool FocusPaths(string[] paths, bool activatePanel = true)
        {
            // Activate the Projects tab
            if (activatePanel)
            {
                Activate();
            }

            bool focused = false;
#pragma warning disable CA1851 // Possible multiple enumerations of 'IEnumerable' collection
            // ToList takes a snapshot so nodes added during the loop do not break the enumeration.
            foreach (var item in GetAllNodes().ToList())
            {
                // A node is skipped unless it is a file, folder or root project item and its
                // Location is among the paths; each type is tried in turn.
                if (item.Model is not IFileProjectItem fileProjectItem
                    || !paths.Contains(fileProjectItem.Location, Shared.Utilities.PathComparer.OrdinalIgnoreCase))
                {
                    if (item.Model is not IFolderProjectItem folderProjectItem
                        || !paths.Contains(folderProjectItem.Location, Shared.Utilities.PathComparer.OrdinalIgnoreCase))
                    {
                        if (item.Model is not RootProjectItem rootProjectItem
                            || !paths.Contains(rootProjectItem.Location, Shared.Utilities.PathComparer.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                    }
                }

                // We need to expand every parent node to make sure this node is visible in the UI
#pragma warning restore CA1851 // Possible multiple enumerations of 'IEnumerable' collection
                item.WalkUp(n =>
                {
                    n.IsExpanded = n.IsVisible = true;
                });

                item.IsSelected = true;
                focused = true;
            }

            return focused;
        }

        /// <summary>
        /// Acts on SelectedItem after focusing; returns false without executing anything when no
        /// node matches the path.
        /// </summary>
        public bool ExecuteFile(string path)
        {
            if (FocusPath(path))
            {
                OnExecuteItem(SelectedItem);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Only a ProjectItemViewModelBase target is accepted. The first registered drag handler
        /// that accepts every path may veto the copy through CanCopy, but the copy itself is always
        /// done by the target's AcceptDropFiles. With an empty paths array, All returns true, so
        /// the first handler is selected. Returns true only when AcceptDropFiles ran.
        /// </summary>
        public async Task<bool> CopyFiles(string[] paths, object targetObject, bool allowDuplicates = false)
        {
            if (targetObject is not ProjectItemViewModelBase targetVM)
            {
                return false;
            }

            var dragDropService = _registeredDragDropHandlers.Value
                .FirstOrDefault(a => paths.All(p => a.CanAccept(p, targetVM)));

            if (dragDropService is not null && !dragDropService.CanCopy(paths, targetObject))
            {
                return false;
            }

            if (targetVM.CanAcceptDropFiles(paths))
            {
                await targetVM.AcceptDropFiles(paths, allowDuplicates);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Execute, rename and delete are passed directly to the node itself.
        /// </summary>
        protected override void OnExecuteItem(ITreeNodeViewModel<IProjectItem> item, object context = null)
        {
            item.Execute();
        }

        protected override void OnRenameItem(ITreeNodeViewModel<IProjectItem> item)
        {
            item.Rename();
        }

        protected override void OnDeleteItem(ITreeNodeViewModel<IProjectItem> item)
        {
            item.Delete();
        }

        /// <summary>
        /// Order matters: the token is renewed first so the old overlay pass stops, then nodes are
        /// synced, filtered and the entry point is marked. Overlays run without being awaited, so
        /// refresh-completed fires before icons and badges finish.
        /// </summary>
        public override async Task OnRefresh()
        {
            RefreshCancellationToken();
            await SyncChildrenInternal();
            FilterItems();
            UpdateEntryPoint();
            UpdateNodeOverlaysAsync(_refreshCts.Token).DoNotAwait();
            TriggerRefreshCompleted();
        }

        /// <summary>
        /// Cancels and disposes the old source before replacing it; any overlay pass still holding
        /// the old token sees cancellation at its next node check.
        /// </summary>
        private void RefreshCancellationToken()
        {
            _refreshCts.Cancel();
            _refreshCts.Dispose();
            _refreshCts = new CancellationTokenSource();
        }

        /// <summary>
        /// Waits for the project's file system enumerator, then resyncs each root. Hitting the node
        /// cap logs a warning and moves on to the next root. SyncChildrenCompleted is raised after
        /// all roots are processed, even when a cap was hit.
        /// </summary>
        private async Task SyncChildrenInternal()
        {
            await WaitForBackgroundEnumerator();

            foreach (var rootItem in TreeItems)
            {
                // The root display name is refreshed from the model, so a renamed project shows
                // its new name after a refresh.
                rootItem.DisplayName = rootItem.Model?.Name;

                try
                {
                    // A new counter is made for each root, so the 200000-node limit applies to
                    // each root separately; with the throw flag set, going over the limit raises
                    // the exception caught below.
                    await rootItem.SyncChildrenDepthFirstAsync(CreateNode, throwExceptionWhenMaxCountReached: true, allowEmptyFolderDecoration: true, maxCount: new TreeNodesCounter(200000));
                }
                catch (TreeNodesCounterExceededException e)
                {
                    // The warning text is filled with the exception's MaxValue, and the entry is
                    // stamped with the local time.
                    var logParams = new LogEventArgs(DateTime.Now, string.Format(LocalizationResources.strings.ProjectExplorer_TooManyFiles, e.MaxValue), Models.LogLevel.Warn);
                    _outputLoggerService.Log(logParams);
                }
            }

            SyncChildrenCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each call must be disposed exactly once to balance the counter; while the count is above
        /// zero, CanRefresh returns false and ReloadTree does nothing.
        /// </summary>
        internal IDisposable SuspendRefresh()
        {
            _suspendRefreshCount++;
            return new DisposableAction(() =>
            {
                _suspendRefreshCount--;
            });
        }

        /// <summary>
        /// Adds two conditions to the base check: a project must be open and no suspension may be
        /// outstanding.
        /// </summary>
        protected override bool CanRefresh()
        {
            return base.CanRefresh()
                   && _projectService.CurrentProject != null
                   && !IsRefreshSuspended;
        }

        public event EventHandler SyncChildrenCompleted;

        public event EventHandler ActivateTriggered;

        /// <summary>
        /// Raising the event is all this does; FocusPaths calls it when activatePanel is true.
        /// </summary>
        public void Activate()
        {
            ActivateTriggered?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The input is copied into an array once, because it is enumerated more than once below.
        /// The explorer's own file drag takes priority and returns Move. Otherwise the first
        /// registered handler that can begin the drag is used, and the base drag is the last
        /// fallback.
        /// </summary>
        public DragDropEffects OnBeginMultiDrag(IEnumerable<object> draggedObjectViewModels, IDataObject draggedDataObject)
        {
            draggedObjectViewModels = draggedObjectViewModels.ToArray();

            if (ProcessDraggedFileViewModels(draggedObjectViewModels, draggedDataObject))
            {
                return DragDropEffects.Move;
            }

            var handler = _registeredDragDropHandlers.Value.FirstOrDefault(a => a.CanBeginDrag(draggedObjectViewModels));

            if (handler is not null)
            {
                return handler.OnBeginMultiDrag(draggedObjectViewModels, draggedDataObject);
            }

            return base.OnBeginDrag(draggedObjectViewModels, draggedDataObject);
        }

        /// <summary>
        /// Only file system items whose RenameCommand can execute count as draggable. Paths and
        /// models are collected from file items only, but folders stay in the raw array. Returns
        /// true when any draggable item exists, even if every one is a folder and the path list
        /// stays empty.
        /// </summary>
        private bool ProcessDraggedFileViewModels(
            IEnumerable<object> draggedObjectViewModels,
            IDataObject draggedDataObject)
        {
            var draggedFileViewModels = draggedObjectViewModels?
                .OfType<FileSystemProjectItemViewModelBase>()
                .Where(f => f.RenameCommand.CanExecute(f))
                .ToArray();

            // False when the input is null or nothing is renameable, which lets OnBeginMultiDrag
            // try the registered handlers.
            if (draggedFileViewModels == null || !draggedFileViewModels.Any())
            {
                return false;
            }
            var paths = new List<string>();
            var models = new List<IProjectItem>();
            foreach (var vm in draggedFileViewModels)
            {
                if (vm is FileProjectItemViewModel fileViewModel)
                {
                    paths.Add(fileViewModel.Path);
                    models.Add(fileViewModel.Model);
                }
            }
            // These keys are read back in OnMultiDragOver and OnMultiDrop. The stored array is
            // typed by the base class, yet reading it "as object[]" works because arrays of
            // reference types are covariant.
            draggedDataObject.SetData("ProjectItem", paths);
            draggedDataObject.SetData("RawObjectDragKey", draggedFileViewModels);

            var args = new ProjectItemDragEventArgs(models, draggedDataObject);

            ProjectItemDragged?.Invoke(this, args);

            return true;
        }

        /// <summary>
        /// Returns None when file operations are not allowed. A registered handler that accepts the
        /// data decides first. External files without the raw key are accepted when the target can
        /// take them. Otherwise every dragged item must pass CanViewModelBeDropped; a single
        /// failure returns None.
        /// </summary>
        public DragDropEffects OnMultiDragOver(IDataObject draggedDataObject, object targetElementViewModel)
        {
            if (!_stateService.AllowFileOperations)
            {
                return DragDropEffects.None;
            }

            var handler = _registeredDragDropHandlers.Value
                .FirstOrDefault(a => a.CanAccept(draggedDataObject, targetElementViewModel));

            if (handler is not null)
            {
                return handler.OnMultiDragOver(draggedDataObject, targetElementViewModel);
            }

            var draggedViewModels = draggedDataObject.GetData("RawObjectDragKey") as object[];
            var targetViewModel = targetElementViewModel as ProjectItemViewModelBase;

            // The raw key is absent only for drags from outside the explorer, so this branch
            // handles drops from the operating system.
            if (draggedViewModels is null && draggedDataObject.GetDataPresent(DataFormats.FileDrop, true))
            {
                var externalFiles = draggedDataObject.GetData(DataFormats.FileDrop, true) as string[];
                if (targetViewModel?.CanAcceptDropFiles(externalFiles) == true)
                {
                    return DragDropEffects.Move;
                }
            }

            // External files refused by the target reach this point with a null array and end up
            // returning None.
            var projectItemViewModels = draggedViewModels?.OfType<ProjectItemViewModelBase>().ToArray();

            if (projectItemViewModels == null || !projectItemViewModels.Any() || targetViewModel == null)
            {
                return DragDropEffects.None;
            }

            foreach (var draggedViewModel in projectItemViewModels)
            {
                if (!CanViewModelBeDropped(targetViewModel, draggedViewModel))
                {
                    return DragDropEffects.None;
                }
            }

            return DragDropEffects.Move;
        }

        /// <summary>
        /// A drop is allowed only when the dragged item is renameable, both models are
        /// ProjectItemBase and can be modified, the item is not dropped onto itself, and the target
        /// accepts it. For example, dropping a folder onto its own node fails the equality test.
        /// </summary>
        private bool CanViewModelBeDropped(ProjectItemViewModelBase targetViewModel, ProjectItemViewModelBase draggedViewModel)
        {
            if (draggedViewModel is FileSystemProjectItemViewModelBase draggedFile
                && draggedFile.RenameCommand.CanExecute(draggedFile) is false)
            {
                return false;
            }

            if (draggedViewModel?.Model is not ProjectItemBase draggedModel
                || targetViewModel?.Model is not ProjectItemBase targetModel
                || !targetModel.CanModify
                || !draggedModel.CanModify
                || draggedModel == targetModel
                || targetViewModel.CanAcceptDrop(draggedViewModel) is false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The handler lookup passes true as a third argument, unlike the drag-over check. Without
        /// a handler, internal items are dropped first and then external files; both steps run if
        /// the data carries both kinds.
        /// </summary>
        public async Task OnMultiDrop(IDataObject draggedDataObject, object targetElementViewModel)
        {
            if (!_stateService.AllowFileOperations)
            {
                return;
            }

            var dropHandler = _registeredDragDropHandlers.Value
                .FirstOrDefault(a => a.CanAccept(draggedDataObject, targetElementViewModel, true));

            if (dropHandler is not null)
            {
                await dropHandler.OnMultiDrop(draggedDataObject, targetElementViewModel);
                return;
            }

            var draggedViewModels = (draggedDataObject.GetData("RawObjectDragKey") as object[])?.OfType<ProjectItemViewModelBase>().ToArray();
            var targetItem = targetElementViewModel as ProjectItemViewModelBase;

            if (draggedViewModels != null && draggedViewModels.Any() && targetItem != null)
            {
                await targetItem.AcceptDrop(draggedViewModels);
            }

            if (draggedDataObject.GetDataPresent(DataFormats.FileDrop, true) && targetItem != null)
            {
                var externalFiles = draggedDataObject.GetData(DataFormats.FileDrop, true) as string[];
                await targetItem.AcceptDropFiles(externalFiles, false);
            }
        }

        /// <summary>
        /// Badges are refreshed project-wide first, then each node updates its icon, opacity,
        /// badges and tooltip in turn. Cancellation is checked only between nodes. A failure on one
        /// node is traced and the loop continues; the outer catch covers the badge refresh and the
        /// enumeration.
        /// </summary>
        private async Task UpdateNodeOverlaysAsync(CancellationToken cancellationToken)
        {
            try
            {
                await _projectService.RefreshBadgesAsync(cancellationToken);
                foreach (var node in EnumerateAllNodes(TreeItems))
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }
                    try
                    {
                        if (node is TreeNodeViewModel<IProjectItem> treeNodeVM)
                        {
                            await treeNodeVM.UpdateIconAsync();
                            await treeNodeVM.UpdateDisplayNameOpacity();
                            await treeNodeVM.UpdateBadgesAsync();
                            await treeNodeVM.UpdateToolTip();
                        }
                    }
                    catch (Exception e)
                    {
                        e.Trace(nameof(OnRefresh));
                    }
                }
            }
            catch (Exception e)
            {
                e.Trace(nameof(OnRefresh));
            }
        }

        /// <summary>
        /// True while ReloadTree is rebuilding, so OnNodeCreated skips starting per-node overlays;
        /// the overlay pass started in OnRefresh covers those nodes instead.
        /// </summary>
        private bool _isReloading = false;

        /// <summary>
        /// Marks the first file node whose Path equals the project's default entry point location,
        /// using plain == (case-sensitive, unlike FocusPaths). Does nothing when no entry point is
        /// set; lookup failures are traced under the OnRefresh name.
        /// </summary>
        private void UpdateEntryPoint()
        {
            var entryPointLocation = _projectService.CurrentProject?.DefaultEntryPoint?.Location;
            if (entryPointLocation.IsNullOrEmpty())
            {
                return;
            }

            try
            {
                var node = EnumerateAllNodes(TreeItems).FirstOrDefault(o => o is FileProjectItemViewModel f && entryPointLocation == f.Path);
                if (node is not null)
                {
                    node.IsDistinct = true;
                }
            }
            catch (Exception e)
            {
                e.Trace(nameof(OnRefresh));
            }
        }

        /// <summary>
        /// Outside a reload, each new node starts its own overlay update without being awaited.
        /// </summary>
        protected override void OnNodeCreated(TreeNodeViewModel<IProjectItem> nodeViewModel)
        {
            if (!_isReloading)
            {
                nodeViewModel.BeginUpdateOverlays().DoNotAwait();
            }

            base.OnNodeCreated(nodeViewModel);
        }

        /// <summary>
        /// Every node passes when no filters are available. Otherwise the current checked states
        /// are collected by Id on each call; ToDictionary throws if two filters share an Id.
        /// </summary>
        protected bool FilterProjectItem(ITreeNodeViewModel<IProjectItem> node)
        {
            if (!HasAvailableFilters)
            {
                return true;
            }

            var checkedFiltersById = ProjectFilters.ToDictionary(f => f.Id, f => f.IsChecked);
            return _projectExplorerFilterService.ProjectItemMatchesFilters(node.Model, checkedFiltersById);
        }


        /// <summary>
        /// Signals a stop as soon as a node fails the filter.
        /// </summary>
        protected static bool FilterStopCondition(ITreeNodeViewModel<IProjectItem> node, bool result) => !result;

        /// <summary>
        /// Only hides a node and never sets IsVisible back to true; FocusPaths is one place that
        /// shows nodes again.
        /// </summary>
        protected static void FilterCallback(ITreeNodeViewModel<IProjectItem> node, bool result)
        {
            if (!result)
            {
                node.IsVisible = false;
            }
        }

        private bool CanOpenProjectFolder()
        {
            return _projectService.CurrentProject != null;
        }

        /// <summary>
        /// Opens the project root location through the app launcher service.
        /// </summary>
        private void OnOpenProjectFolder()
        {
            if (_projectService.CurrentProject != null)
            {
                _appLauncherService.LaunchProcess(_projectService.CurrentProject.Root.Location);
            }
        }

        private bool CanSyncActiveDocument()
        {
            return _documentService.ActiveDocument != null;
        }

        /// <summary>
        /// Selects the active document's file without activating the panel; with no active document
        /// it does nothing.
        /// </summary>
        private void SyncWithActiveDocument()
        {
            if (_documentService.ActiveDocument != null)
            {
                // just to protect the FocusPath call from crashing since sometimes, when triggering
                // OnRefresh() => SyncChildren() the new document may be added in the SyncChildren's ToList call
                SelectedItem = null;
                FocusPath(_documentService.ActiveDocument.FilePath, false);
            }
        }

        /// <summary>
        /// Checked states are captured by Id and the handlers detached before the list is cleared,
        /// so clearing fires no filtering. The states are saved for the next open, and the search
        /// text and tree are reset.
        /// </summary>
        private void ProjectService_ProjectClosed(object sender, ProjectEventArgs e)
        {
            var filtersSettings = new Dictionary<string, bool>();
            foreach (var filter in ProjectFilters)
            {
                filtersSettings[filter.Id] = filter.IsChecked;
                filter.PropertyChanged -= ProjectFilter_PropertyChanged;
            }
            ProjectFilters.Clear();
            HasAvailableFilters = false;

            OnPropertyChanged(nameof(ActiveFilterCount));

            _projectExplorerFilterService.SetFiltersSettings(filtersSettings);

            SearchString = string.Empty;

            UpdateCommands();
            TreeItems.Clear();

            UpdateFilterResults();
        }

        private int GetActiveFilterCount() => ProjectFilters.Where(filter => filter.IsChecked).Count();

        /// <summary>
        /// Saved settings default to empty, and only displayable filters are kept, in ascending
        /// DisplayPriority. The saved state is applied before the handler is attached, so restoring
        /// it triggers no filtering; filters without a saved entry keep their default.
        /// HasAvailableFilters comes from the service, not from the list count.
        /// </summary>
        private void ProjectService_ProjectOpened(object sender, ProjectEventArgs e)
        {
            var filtersSettings = _projectExplorerFilterService.GetFiltersSettings() ?? new Dictionary<string, bool>();

            var availableFilters = _projectExplorerFilterService.GetAvailableFilters()
                .Where(f => f.CanDisplay)
                .OrderBy(f => f.DisplayPriority);

            foreach (var availableFilter in availableFilters)
            {
                var filterViewModel = new ProjectExplorerFilterViewModel(availableFilter);
                if (filtersSettings.ContainsKey(filterViewModel.Id))
                {
                    filterViewModel.IsChecked = filtersSettings[filterViewModel.Id];
                }

                ProjectFilters.Add(filterViewModel);
                OnPropertyChanged(nameof(ActiveFilterCount));
                filterViewModel.PropertyChanged += ProjectFilter_PropertyChanged;
            }

            HasAvailableFilters = _projectExplorerFilterService.HasAvailableFilters();

            ReloadTree();
        }

        /// <summary>
        /// async void, so every exception is caught and traced here because no caller can observe
        /// it. The DisposableAction runs on every exit, including early returns, resetting
        /// _isReloading and updating commands. A suspended refresh or a missing root leaves the
        /// tree as it was.
        /// </summary>
        private async void ReloadTree()
        {
            try
            {
                using (var dispose = new DisposableAction(() =>
                {
                    _isReloading = false;
                    UpdateCommands();
                }))
                {
                    if (IsRefreshSuspended)
                    {
                        return;
                    }

                    _isReloading = true;

                    if (_projectService.CurrentProject?.Root == null)
                    {
                        return;
                    }

                    // The tree is rebuilt from one new root node, then fully refreshed, and only
                    // then expanded.
                    TreeItems.Clear();

                    var nodeViewModel = CreateNode(_projectService.CurrentProject.Root, null);
                    TreeItems.Add(nodeViewModel);

                    await OnRefresh();

                    ExpandNodes(1);
                }
            }
            catch (Exception e)
            {
                e.Trace("Unable to refresh project explorer tree");
            }
        }

        /// <summary>
        /// Yields nodes depth-first, each parent before its children; a tree with root R, child A
        /// (with child A1) and child B yields R, A, A1, B. A null collection yields nothing.
        /// </summary>
        private static IEnumerable<ITreeNodeViewModel<IProjectItem>> EnumerateAllNodes(IEnumerable<ITreeNodeViewModel<IProjectItem>> treeItems)
        {
            if (treeItems is null)
                yield break;

            foreach (var root in treeItems)
            {
                yield return root;
                foreach (var grandChild in EnumerateAllNodes(root.Children))
                    yield return grandChild;
            }
        }

        /// <summary>
        /// Adds the open-folder command to the base command refresh; the null check covers calls
        /// made before the constructor assigns it.
        /// </summary>
        protected override void UpdateCommands()
        {
            base.UpdateCommands();
            OpenProjectFolderCommand?.RaiseCanExecuteChanged();
        }

        private void StateServicePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateCommands();
        }

        private void ProjectServiceProjectUpdated(object sender, ProjectEventArgs e)
        {
            ReloadTree();
        }

        // for single-item out of the box actions
        protected override void AddSingleSelectActions(TreeNodeViewModel<IProjectItem> item)
        {
            foreach (var actionUiService in GetSingleSelectVMServices())
            {
                _contextMenuManager.AddMenuActions(actionUiService.EnumerateActions(item));
            }

            foreach (var actionUiService in GetSingleSelectActionUiServices())
            {
                _contextMenuManager.AddMenuActions(actionUiService.EnumerateActions(item.Model));
            }
        }

        protected override IEnumerable<IActionUiService<TreeNodeViewModel<IProjectItem>>> GetSingleSelectVMServices()
            => _projectService.EnumerateRegisteredServices<IActionUiService<TreeNodeViewModel<IProjectItem>>>();

        protected override IEnumerable<IActionUiService<IProjectItem>> GetSingleSelectActionUiServices()
            => _projectService.EnumerateRegisteredServices<IActionUiService<IProjectItem>>();

        protected override IEnumerable<IActionUiService<IEnumerable<TreeNodeViewModel<IProjectItem>>>> GetMultiSelectVMServices()
            => _projectService.EnumerateRegisteredServices<IActionUiService<IEnumerable<TreeNodeViewModel<IProjectItem>>>>();

        protected override IEnumerable<IActionUiService<IEnumerable<IProjectItem>>> GetMultiSelectActionUiServices()
            => _projectService.EnumerateRegisteredServices<IActionUiService<IEnumerable<IProjectItem>>>();

        /// <summary>
        /// Falls back to the root node.
        /// </summary>
        protected override TreeNodeViewModel<IProjectItem> GetDefaultNode() => Root;

        public Task<bool> HandlePaste() => _copyPasteHandler.HandlePaste();

        public Task<bool> CanPaste() => _copyPasteHandler.CanPaste();

        public void HandleCopy(IEnumerable<object> data) => _copyPasteHandler.HandleCopy(data);

        public bool CanCopy() => _copyPasteHandler.CanCopy();

        /// <summary>
        /// Items that are not file system project items are skipped.
        /// </summary>
        public void ExecuteItems(IEnumerable<object> items, object context = null)
        {
            items.ForEach(i => (i as FileSystemProjectItemViewModelBase)?.Execute());
        }

        /// <summary>
        /// Copied into an array so every service sees the same items. Every service whose Handles
        /// returns true deletes them, so more than one service may act on one call.
        /// </summary>
        public void DeleteItems(IEnumerable<object> items)
        {
            items = items.ToArray();
            //multiple selected item(s) must be handled before single selected item(s)
            var deleteServices = _projectService.EnumerateRegisteredServices<IProjectExplorerMultiDeleteService>();

            foreach (var service in deleteServices)
            {
                if (service.Handles(items))
                {
                    service.DeleteItems(items);
                }
            }
        }

        /// <summary>
        /// Awaits a refresh of the project's background file enumerator, when it has one, so that
        /// syncing children sees current files.
        /// </summary>
        private async Task WaitForBackgroundEnumerator()
        {
            var enumerator = _projectService.CurrentProject.GetFileSystemEnumerator();
            if (enumerator is not null)
            {
                await enumerator.Refresh();
            }
        }

        /// <summary>
        /// The project filter entry: runs FilterNode with the item filter, the stop condition and
        /// the hide callback above.
        /// </summary>
        private bool ApplyProjectFilters(ITreeNodeViewModel<IProjectItem> node)
        {
            return FilterNode(node, FilterProjectItem, FilterStopCondition, FilterCallback);
        }
    }
}
