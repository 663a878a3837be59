/*
 * Keeps the Orchestrator resources tree for a desktop panel and the commands that act on it:
 * refresh, folder switch, search, expand-all, opening links and entity actions. The Items root
 * list is rebuilt node by node when the folder or entities services report a new context. Those
 * updates are queued through the dispatcher before they touch Items. Connection events set
 * IsConnected directly. Both refresh commands run inside the long-running action executor, fetch
 * fresh connection settings, then call the matching service. Search writes into a ResourcesFilter
 * whose Filter method decides which tree items pass.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ActiproSoftware.Windows.Data.Filtering;
using UiPath.Shared;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Studio.Orchestrator.Entities.Services;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Entities.Models;
using UiPath.Studio.Orchestrator.Analytics;
using UiPath.Studio.Orchestrator.Desktop.Common;
using UiPath.Studio.Orchestrator.Common.Services;
using UiPath.Studio.Orchestrator.Desktop.Common.Services;
using UiPath.Studio.Orchestrator.Desktop.Common.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.Entities.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.Folders.ViewModels;
using UiPath.Studio.Orchestrator.Folders.Models;
using UiPath.Studio.Orchestrator.Folders.Services;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Shared.Interfaces;
using IFolderSelectorViewModel = UiPath.Studio.Orchestrator.Folders.ViewModels.IFolderSelectorViewModel;

namespace UiPath.Studio.Orchestrator.Desktop.Cloud.ViewModels
{
    /// <summary>
    /// Acts both as the cloud panel view model and as a folder selector, so the same
    /// SelectFolderCommand serves both roles.
    /// </summary>
    internal sealed class CloudViewModel :
        NotifyPropertyChangedImpl,
        ICloudViewModel,
        IFolderSelectorViewModel
    {
        private bool _isConnected;
        private bool _hasActiveSearch;
        /// <summary>
        /// Current entities store node, kept so a new entities context can replace it in Items; it
        /// is null when the factory returned no node.
        /// </summary>
        private EntitiesStoreViewModel _entitesStoreViewModel;
        private readonly ICloudRefreshService _cloudRefreshService;
        private readonly IFoldersService _foldersService;
        private readonly IConnectionSettingsService _connectionSettingsService;
        private readonly IResourcesNodeViewModelFactory _resourcesNodeViewModelFactory;
        private readonly ILongRunningOrchestratorActionExecutor _actionExecutor;
        private readonly IExecutionManagerService _executionManagerService;
        private readonly IAppLauncherService _appLauncherService;
        private readonly IDispatcherService _dispatcherService;
        private readonly ITelemetryProvider _telemetryProvider;

        /// <summary>
        /// Root nodes: the entities node sits at index 0 when present, and the asset, queue and
        /// process nodes follow it, found again by their Name.
        /// </summary>
        public ObservableCollection<ITreeNodeViewModel> Items { get; } = new ObservableCollection<ITreeNodeViewModel>();

        public CloudViewModel(
            ICloudRefreshService cloudRefreshService,
            IFoldersService foldersService,
            ICloudEntitiesService entitiesService,
            IConnectionSettingsService connectionSettingsService,
            IResourcesNodeViewModelFactory resourcesNodeViewModelFactory,
            ILongRunningOrchestratorActionExecutor actionExecutor,
            IExecutionManagerService executionManagerService,
            App.Desktop.MVVM.Commands.ICommandFactory commandFactory,
            IAppLauncherService appLauncherService,
            IDispatcherService dispatcherService,
            ITelemetryProvider telemetryProvider)
        {
            _cloudRefreshService = cloudRefreshService;
            _foldersService = foldersService;
            _connectionSettingsService = connectionSettingsService;
            _resourcesNodeViewModelFactory = resourcesNodeViewModelFactory;
            _actionExecutor = actionExecutor;
            _executionManagerService = executionManagerService;
            _appLauncherService = appLauncherService;
            _dispatcherService = dispatcherService;
            _telemetryProvider = telemetryProvider;

            // Execution state changes re-evaluate whether refresh is allowed; the two context
            // events rebuild parts of Items.
            executionManagerService.ExecutionStateChanged += ExecutionManagerService_ExecutionStateChanged;
            connectionSettingsService.ConnectionChanged += ConnectionSettingsService_ConnectionChanged;
            foldersService.ContextChanged += FoldersService_ContextChanged;
            entitiesService.ContextChanged += EntitiesService_ContextChanged;
            Filter = new ResourcesFilter();

            RefreshCommand = commandFactory
                .CreateTaskCommand(ExecuteRefreshAsync, CanExecuteRefresh)
                .WithAnalytics(OrchestratorAnalyticsFriendlyName.RefreshOrchestrator);
            // Always executable; only the folder id is passed on, so the folders service reloads
            // for that folder.
            SelectFolderCommand = commandFactory.CreateTaskCommand<FolderResource>(f => ExecuteRefreshFolderAsync(f.Id), _ => true);
            OpenUrlCommand = commandFactory.CreateCommand<string>(ExecuteOpenUrl)
                .WithAnalytics(OrchestratorAnalyticsFriendlyName.OpenOrchestrator);
            ActionCommand = commandFactory.CreateCommand<System.Collections.Generic.IEnumerable<object>>(ExecuteActionAsync);
            ExpandAllCommand = commandFactory.CreateCommand<bool>(ExecuteExpandAll);
            SearchCommand = commandFactory.CreateCommand<string>(ExecuteSearch);
        }

        public ResourcesFilter Filter { get; }

        public bool IsConnected
        {
            get => _isConnected;
            set => SetIfChanged(value, ref _isConnected);
        }

        public bool HasActiveSearch
        {
            get => _hasActiveSearch;
            set => SetIfChanged(value, ref _hasActiveSearch);
        }

        public TaskCommand RefreshCommand { get; }
        public TaskCommand<FolderResource> SelectFolderCommand { get; }

        public Command<string> OpenUrlCommand { get; }

        public Command<System.Collections.Generic.IEnumerable<object>> ActionCommand { get; }

        public Command<bool> ExpandAllCommand { get; }

        public Command<string> SearchCommand { get; }

        public event EventHandler<IDataObject> DragStarted;

        /// <summary>
        /// Raises drag started event
        /// </summary>
        /// <param name="dataObject"></param>
        public void OnDragStarted(IDataObject dataObject)
        {
            DragStarted?.Invoke(this, dataObject);
        }

        /// <summary>
        /// Rebuilds the three resource nodes in a fixed order, so after an update they are appended
        /// as assets, queues, processes. IsConnected becomes false when the context or its settings
        /// are null.
        /// </summary>
        private void Update(IFoldersContext context)
        {
            UpdateResources<AssetResourceViewModel>(context, LocalizationResources.strings.Folders_Assets);
            UpdateResources<QueueResourceViewModel>(context, LocalizationResources.strings.Folders_Queues);
            UpdateResources<ProcessResourceViewModel>(context, LocalizationResources.strings.Folders_Processes);

            IsConnected = context?.ConnectionSettings?.Status == ConnectionStatus.Connected;
        }

        private void Update(IEntitiesContext context)
        {
            // Remembers the old node's expansion; with no previous node the new one starts
            // expanded.
            var expanded = _entitesStoreViewModel?.IsExpanded ?? true;
            if (_entitesStoreViewModel is not null)
            {
                Items.Remove(_entitesStoreViewModel);
            }
            _entitesStoreViewModel = _resourcesNodeViewModelFactory.CreateEntitiesNodeViewModel(context);

            if (_entitesStoreViewModel is not null)
            {
                // Inserted at index 0 so entities stay above the resource nodes. ExpandAll(false)
                // collapses the whole subtree first, then the saved top-level state is put back.
                Items.Insert(0, _entitesStoreViewModel);
                _entitesStoreViewModel.ExpandAll(false);
                _entitesStoreViewModel.IsExpanded = expanded;
            }
        }

        private void UpdateResources<T>(IFoldersContext context, string name)
            where T : class, ITreeItemViewModel
        {
            // Nodes are matched by their localized display name; only the first node with that
            // name is removed.
            var oldNode = Items.FirstOrDefault(o => o.Name == name);
            if (oldNode is not null)
            {
                Items.Remove(oldNode);
            }
            // When the factory returns null, the old node stays removed and the category
            // disappears from the tree.
            var newNode = _resourcesNodeViewModelFactory.CreateResourcesNodeViewModel<T>(context);
            if (newNode is not null)
            {
                Items.Add(newNode);
                // The new node inherits the old node's expansion; a category shown for the first
                // time starts collapsed.
                newNode.IsExpanded = oldNode?.IsExpanded ?? false;
            }
        }

        private void ConnectionSettingsService_ConnectionChanged(object sender, ConnectionStatusEventArgs data)
        {
            IsConnected = data.Status == ConnectionStatus.Connected;
        }

        private void FoldersService_ContextChanged(object sender, IFoldersContext context)
        {
            // Queued on the dispatcher because Items is an observable collection and the event may
            // arrive on another thread; with no dispatcher the update is skipped.
            _dispatcherService?.BeginInvoke(() => Update(context));
        }

        private void EntitiesService_ContextChanged(object sender, IEntitiesContext context)
        {
            _dispatcherService?.BeginInvoke(() => Update(context));
        }

        /// <summary>
        /// Writes the text into the shared filter. Only clearing the text resets each node's search
        /// state; non-empty text just updates the filter value.
        /// </summary>
        private void ExecuteSearch(string searchedText)
        {
            Filter.Value = searchedText;

            if (searchedText.IsNullOrEmpty())
            {
                Items.ForEach(o => o.ResetSearch());
            }

            HasActiveSearch = !searchedText.IsNullOrEmpty();
        }

        private async Task ExecuteRefreshAsync()
        {
            // IsConnected is set only after RefreshAllAsync completes, using the settings fetched
            // for that refresh.
            await _actionExecutor.ExecuteAsync(async () =>
            {
                var connectionSettings = await _connectionSettingsService.GetFreshSettings();
                await _cloudRefreshService.RefreshAllAsync(connectionSettings);
                IsConnected = connectionSettings.Status == ConnectionStatus.Connected;
            });
        }

        private async Task ExecuteRefreshFolderAsync(long folderId)
        {
            await _actionExecutor.ExecuteAsync(async () =>
            {
                // The folder-change telemetry event fires before settings are fetched, so it is
                // recorded even if the refresh then fails.
                _telemetryProvider.FireEvent(OrchestratorAnalyticsFriendlyName.ChangeFolder);
                var connectionSettings = await _connectionSettingsService.GetFreshSettings();
                await _foldersService.RefreshAsync(connectionSettings, folderId);
                IsConnected = connectionSettings.Status == ConnectionStatus.Connected;
            });
        }

        private void ExecuteOpenUrl(string url)
        {
            // Null or empty links are ignored rather than passed to the launcher.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            _appLauncherService.LaunchProcess(url);
        }

        private void ExecuteActionAsync(System.Collections.Generic.IEnumerable<object> items)
        {
            // Keeps only the names of selected EntityNodeViewModel items. For a selection of two
            // entity nodes and one asset, names has length 2 and AddCommand runs. With no entity
            // nodes selected, InstallCommand runs with an empty array.
            var names = items.Select(o => (o as EntityNodeViewModel)?.Name).Where(o => o is not null).ToArray();
            if (_entitesStoreViewModel is null)
            {
                return;
            }
            if (names.Length == 0)
            {
                _entitesStoreViewModel.EntitiesManager.InstallCommand.Execute(names);
            }
            else
            {
                _entitesStoreViewModel.EntitiesManager.AddCommand.Execute(names);
            }
        }

        private void ExecuteExpandAll(bool isExpanded)
        {
            // Null entries are skipped, and each root applies the same expansion to its subtree.
            Items.ForEach(o => o?.ExpandAll(isExpanded));
        }

        private void ExecutionManagerService_ExecutionStateChanged(object sender, ExecutionStateChangedEventArgs e)
        {
            // Makes bound controls query CanExecuteRefresh again, so the refresh button follows
            // the execution state.
            RefreshCommand.RaiseCanExecuteChanged();
        }

        private bool CanExecuteRefresh()
        {
            // Refresh is blocked while the execution manager reports a running state.
            return !_executionManagerService.State.IsInRunningState();
        }
    }

    /// <summary>
    /// Filter used for Cloud Resources
    /// </summary>
    public sealed class ResourcesFilter : StringFilterBase
    {
        /// <inheritdoc />
        public override DataFilterResult Filter(object item, object context)
        {
            // Only ITreeItemViewModel items can pass; each one decides through Matches, given a
            // string test against the current Value and the value itself. Any other item fails.
            if (item is ITreeItemViewModel o && o.Matches(k => FilterByString(k, Value), Value))
            {
                return DataFilterResult.Pass;
            }

            return DataFilterResult.Fail;
        }
    }
}
