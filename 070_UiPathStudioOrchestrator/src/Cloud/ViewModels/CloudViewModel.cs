/*
 * Keeps a tree of Orchestrator resource nodes for a resources panel, with an entities store node
 * first and then asset, queue and process nodes, and exposes commands for refreshing, changing
 * folder, opening a URL, acting on entities, expanding and searching. The constructor subscribes
 * to connection status, execution state and folder and entity context changes. Context changes are
 * passed through the dispatcher to the Update overloads, which replace the matching nodes in Items
 * and keep their expanded state. The refresh commands only call the services, so Items changes
 * only when a context-changed event arrives. Refresh is disabled while execution is running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Shared;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Entities.Desktop.Common.Services;
using UiPath.Studio.Entities.Models;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Orchestrator.Analytics;
using UiPath.Studio.Orchestrator.Common.Services;
using UiPath.Studio.Orchestrator.Common.ViewModels;
using UiPath.Studio.Orchestrator.Entities.Services;
using UiPath.Studio.Orchestrator.Entities.ViewModels;
using UiPath.Studio.Orchestrator.Folders.Models;
using UiPath.Studio.Orchestrator.Folders.Services;
using UiPath.Studio.Orchestrator.Folders.ViewModels;
using UiPath.Studio.Orchestrator.LocalizationResources;
using UiPath.Studio.Shared.Interfaces;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop.MVVM;

namespace UiPath.Studio.Orchestrator.Cloud.ViewModels
{
    class CloudViewModel : NotifyPropertyChangedImpl, ICloudViewModel, IFolderSelectorViewModel
    {
        private bool _isConnected;
        private bool _hasActiveSearch;
        /// <summary>
        /// Current entities node, held by reference so it can be removed from Items and used by
        /// ExecuteActionAsync; it is null until the first entities update and whenever the factory
        /// returns null.
        /// </summary>
        private EntitiesStoreViewModel _entitesStoreViewModel;
        private readonly ICloudServicesRepository _cloudServicesRepository;
        private readonly IFoldersService _foldersService;
        private readonly IConnectionSettingsService _connectionSettingsService;
        private readonly IResourcesNodeViewModelFactory _resourcesNodeViewModelFactory;
        private readonly ILongRunningOrchestratorActionExecutor _actionExecutor;
        private readonly IExecutionManagerService _executionManagerService;
        private readonly IAppLauncherService _appLauncherService;
        private readonly IDispatcherService _dispatcherService;
        private readonly IAnalyticsProvider _analyticsProvider;

        /// <summary>
        /// Top-level tree nodes. The entities node is inserted at index 0, and resource nodes are
        /// appended in the order the updates run.
        /// </summary>
        public ObservableCollection<ITreeNodeViewModel> Items { get; } = new ObservableCollection<ITreeNodeViewModel>();

        public CloudViewModel(ICloudServicesRepository cloudServicesRepository,
                              IConnectionSettingsService connectionSettingsService,
                              IResourcesNodeViewModelFactory resourcesNodeViewModelFactory,
                              ILongRunningOrchestratorActionExecutor actionExecutor,
                              IExecutionManagerService executionManagerService,
                              ICommandFactory commandFactory,
                              IAppLauncherService appLauncherService,
                              IDispatcherService dispatcherService,
                              IAnalyticsProvider analyticsProvider)
        {
            _cloudServicesRepository = cloudServicesRepository;
            _connectionSettingsService = connectionSettingsService;
            _resourcesNodeViewModelFactory = resourcesNodeViewModelFactory;

            _actionExecutor = actionExecutor;
            _executionManagerService = executionManagerService;
            _appLauncherService = appLauncherService;
            _dispatcherService = dispatcherService;
            _analyticsProvider = analyticsProvider;
            // Raises RefreshCommand's CanExecuteChanged on each execution state change, so refresh
            // availability follows CanExecuteRefresh.
            _executionManagerService.ExecutionStateChanged += ExecutionManagerService_ExecutionStateChanged;

            _connectionSettingsService.StatusChanged += ConnectionSettingsService_StatusChanged;
            // The folders service is kept in a field because ExecuteRefreshFolderAsync refreshes
            // it directly. The entities service is only needed for its event.
            _foldersService = _cloudServicesRepository.GetService<IFoldersService>();
            _foldersService.ContextChanged += FoldersService_ContextChanged;

            _cloudServicesRepository.GetService<ICloudEntitiesService>().ContextChanged += EntitiesService_ContextChanged;
            Filter = new ResourcesFilter();
            RefreshCommand = commandFactory.CreateTaskCommand(ExecuteRefreshAsync, CanExecuteRefresh).WithAnalytics(OrchestratorAnalyticsFriendlyName.RefreshOrchestrator);
            // Always executable, and it passes only the folder's Id to the refresh.
            SelectFolderCommand = commandFactory.CreateTaskCommand<FolderResource>(f => ExecuteRefreshFolderAsync(f.Id), _ => true);
            OpenUrlCommand = commandFactory.CreateCommand<string>(ExecuteOpenUrl).WithAnalytics(OrchestratorAnalyticsFriendlyName.OpenOrchestrator);
            ActionCommand = commandFactory.CreateCommand<IEnumerable<object>>(ExecuteActionAsync);
            ExpandAllCommand = commandFactory.CreateCommand<bool>(ExecuteExpandAll);
            SearchCommand = commandFactory.CreateCommand<string>(ExecuteSearch);
        }

        public ResourcesFilter Filter { get; }

        public bool IsConnected
        {
            get { return _isConnected; }
            set { SetIfChanged(value, ref _isConnected); }
        }

        public bool HasActiveSearch
        {
            get { return _hasActiveSearch; }
            set { SetIfChanged(value, ref _hasActiveSearch); }
        }
        
        public TaskCommand RefreshCommand { get; }

        public TaskCommand<FolderResource> SelectFolderCommand { get; }

        public Command<string> OpenUrlCommand { get; }

        public Command<IEnumerable<object>> ActionCommand { get; }

        public Command<bool> ExpandAllCommand { get; }

        public Command<string> SearchCommand { get; }

        public event EventHandler<IDataObject> DragStarted;

        /// <summary>
        /// Called by the tree's drag adapter after it has filled the data object for a drag it
        /// accepts.
        /// </summary>
        public void OnDragStarted(IDataObject dataObject)
        {
            DragStarted?.Invoke(this, dataObject);
        }

        /// <summary>
        /// Each node is removed and re-added at the end of Items, so after a folder change the
        /// order is assets, queues, processes, after the entities node.
        /// </summary>
        private void Update(IFoldersContext context)
        {
            UpdateResources<AssetResourceViewModel>(context, strings.Folders_Assets);
            UpdateResources<QueueResourceViewModel>(context, strings.Folders_Queues);
            UpdateResources<ProcessResourceViewModel>(context, strings.Folders_Processes);
        }

        private void Update(IEntitiesContext context)
        {
            // With no previous node the new one starts expanded. For example, on the first
            // entities update wasExpanded is true.
            var wasExpanded = _entitesStoreViewModel?.IsExpanded ?? true;
            if (_entitesStoreViewModel != null)
            {
                Items.Remove(_entitesStoreViewModel);
            }

            _entitesStoreViewModel = _resourcesNodeViewModelFactory.CreateEntitiesNodeViewModel(context);
            if (_entitesStoreViewModel != null)
            {
                Items.Insert(0, _entitesStoreViewModel);
                // Collapses everything under the new node first, then restores only the top node's
                // previous expanded state.
                _entitesStoreViewModel.ExpandAll(false);
                _entitesStoreViewModel.IsExpanded = wasExpanded;
            }
        }

        private void UpdateResources<T>(IFoldersContext context, string name) where T : class, ITreeItemViewModel
        {
            // Finds the previous node by display name. If no node has exactly this name, the old
            // node stays and the new one starts collapsed.
            var previous = Items.FirstOrDefault(o => o.Name == name);
            if (previous != null)
            {
                Items.Remove(previous);
            }

            var current = _resourcesNodeViewModelFactory.CreateResourcesNodeViewModel<T>(context);
            if (current != null)
            {
                Items.Add(current);
                // Set after Add, and it defaults to collapsed. The entities node, by contrast,
                // defaults to expanded.
                current.IsExpanded = previous?.IsExpanded ?? false;
            }
        }

        private void ConnectionSettingsService_StatusChanged(object sender, ConnectionStatusEventArgs data)
        {
            // Only Ready counts as connected; every other status sets IsConnected to false.
            IsConnected = data.Status == ConnectionStatus.Ready;
        }

        /// <summary>
        /// Update runs through the dispatcher instead of on the raising thread. If the dispatcher
        /// service is null, the update is silently skipped.
        /// </summary>
        private void FoldersService_ContextChanged(object sender, IFoldersContext context) 
            => _dispatcherService?.BeginInvoke(()=>Update(context), true);

        private void EntitiesService_ContextChanged(object sender, IEntitiesContext context) 
            => _dispatcherService?.BeginInvoke(()=>Update(context), true);

        private void ExecuteSearch(string searchedText)
        {
            // The filter value is set even when it is empty. A null or empty search clears the
            // search state on every top-level node, so for example "" gives ResetSearch on each
            // node and HasActiveSearch false.
            Filter.Value = searchedText;
            if (searchedText.IsNullOrEmpty())
            {
                Items.ForEach(o=>o.ResetSearch());
            }

            HasActiveSearch = !searchedText.IsNullOrEmpty();
        }

        private async Task ExecuteRefreshAsync()
        {
            // Connection settings are refreshed first, and the result is passed to
            // RefreshAllAsync, so the services reload with current settings.
            await _actionExecutor.ExecuteAsync(async () =>
            {
                var settings = await _connectionSettingsService.RefreshAsync();
                await _cloudServicesRepository.RefreshAllAsync(settings);
            });
        }

        private async Task ExecuteRefreshFolderAsync(long folderId)
        {
            await _actionExecutor.ExecuteAsync(async () =>
            {
                // Tracked inside the executed action, before the settings are fetched, so the
                // folder change is counted even if the later steps fail.
                _analyticsProvider.TrackAction(OrchestratorAnalyticsFriendlyName.ChangeFolder);

                // Uses the existing settings without refreshing them, and reloads only the folders
                // service for the chosen folder.
                var settings = await _connectionSettingsService.GetSettingsAsync();
                await _foldersService.RefreshAsync(settings, folderId);
            });
        }

        private void ExecuteOpenUrl(string url)
        {
            // A null or empty URL does nothing.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            _appLauncherService.LaunchProcess(url, true, null);
        }

        private void ExecuteActionAsync(IEnumerable<object> items)
        {
            // Keeps the names of dragged entity nodes only and drops other item types and null
            // names. For example, an entity node "A" plus a queue node gives ["A"].
            var add = items.Select(o => (o as EntityNodeViewModel)?.Name).Where(o => o != null).ToArray();
            // With entity names, the named entities are added; with none, Install runs with the
            // empty array. Without a store node neither runs.
            if (add.Length > 0)
            {
                _entitesStoreViewModel?.EntitiesManager.AddCommand.Execute(add);
            }
            else
            {
                _entitesStoreViewModel?.EntitiesManager.InstallCommand.Execute(add);
            }
        }

        private void ExecuteExpandAll(bool isExpanded)
        {
            // Null entries in Items are skipped.
            Items.ForEach(o => o?.ExpandAll(isExpanded));
        }

        private void ExecutionManagerService_ExecutionStateChanged(object sender, ExecutionStateChangedEventArgs e)
        {
            RefreshCommand.RaiseCanExecuteChanged();
        }

        private bool CanExecuteRefresh()
        {
            // Refresh is unavailable while the execution manager is in a running state.
            return !_executionManagerService.State.IsInRunningState();
        }
    }

    /// <summary>
    /// The search filter: an item matches only if it is an ITreeItemViewModel whose Matches returns
    /// true, using the base string comparison against Value. Other items and null results give
    /// NoMatch.
    /// </summary>
    public class ResourcesFilter : ActiproSoftware.Windows.Data.Filtering.StringFilterBase
    {
        public override ActiproSoftware.Windows.Data.Filtering.DataFilterResult Filter(object item, object context)
        {
            var current = item as ITreeItemViewModel;
            if (current?.Matches(s => FilterByString(s, Value), Value) == true)
            {
                return ActiproSoftware.Windows.Data.Filtering.DataFilterResult.Match;
            }
            return ActiproSoftware.Windows.Data.Filtering.DataFilterResult.NoMatch;
        }
    }
}
