/*
 * Backs the activities toolbox tree. It takes the activity list from the loader service and builds
 * root nodes for favorites, recents and installed activities, plus optional modern, classic and
 * discovered roots. It then shows, hides and filters those roots according to FilterOptions and
 * the search text. Options flow both ways: settings from the toolbox window service are copied
 * into FilterOptions, and user edits to FilterOptions are saved back before visibility and
 * filtering are refreshed on the dispatcher. UpdatePackageModels must run before UpdateTree,
 * because the availability and modern/classic predicates look up _packageModels by package name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using UiPath.Shared;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Desktop.Trees;
using UiPath.Studio.App.Desktop.Trees.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Desktop.Trees;
using UiPath.Studio.Contracts.MVVM;
using UiPath.Studio.Plugin.Workflow.Contracts.Search;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Project.Services;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache.Models;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Excel;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Triggers;
using UiPath.Studio.Plugin.Workflow.Toolbox.TypeCache;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Shared.Extensions;
using TreeNodeOperations = UiPath.Studio.App.Desktop.TreeNodes.TreeNodeOperations;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    /// <summary>
    /// Tree view model for the toolbox; Activate only raises ActivateTriggered for whoever listens,
    /// and all tree rebuilding goes through UpdateTree.
    /// </summary>
    internal class ToolboxControlViewModel : GenericTreeViewModel<ToolboxItemModel>, ITriggerActivate, IToolboxControlViewModel
    {
        /// <summary>
        /// Created in the constructor by a factory that receives this instance; its NodeUpdated
        /// event re-runs FilterItems.
        /// </summary>
        private readonly IDiscoveredNodeViewModelBuilder _discoveredNodeViewModelBuilder;

        private readonly IToolboxWindowService _toolboxWindowService;
        private readonly IRecentActivitiesService _recentActivitiesService;
        private readonly ITypeCacheService _typeCacheService;
        private readonly ISimpleMessageBoxService _messageBoxService;
        private readonly IDispatcherService _dispatcherService;
        private readonly ITelemetryProvider _telemetryProvider;
        private readonly IProjectWrapper _projectService;
        private readonly IExcelService _excelService;
        private readonly IModernFilterService _filterService;

        private readonly IRefactoringsService _refactoringsService;

        private readonly ActivityViewModel.Factory _activityViewModelFactory;
        private readonly ITriggerService _triggerService;

        /// <summary>
        /// Recomputed on every rebuild by AddModernIfNeeded; only an actual change raises
        /// PropertyChanged and schedules HandleOptionsChanged.
        /// </summary>
        public bool ShowModernButton
        {
            get { return _showModernButton; }
            set
            {
                if (value != _showModernButton)
                {
                    _showModernButton = value;
                    OnPropertyChanged(nameof(ShowModernButton));
                    HandleOptionsChanged();
                }
            }
        }
        /// <summary>
        /// Mirrors ShowModernButton, but is driven by AddClassicIfNeeded.
        /// </summary>
        public bool ShowClassicButton
        {
            get { return _showClassicButton; }
            set
            {
                if (value != _showClassicButton)
                {
                    _showClassicButton = value;
                    OnPropertyChanged(nameof(ShowClassicButton));
                    HandleOptionsChanged();
                }
            }
        }
        /// <summary>
        /// Labels the toggle with the mode the project is not in: a modern project gets the classic
        /// label, any other project (or no project service) gets the modern label.
        /// </summary>
        public string ShowModernClassicToggleName => IsModernProject() ? strings.ActivitiesToolWindow_Classic : strings.ActivitiesToolWindow_Modern;

        public event EventHandler ActivateTriggered;
        public event EventHandler ActivitiesChanged;

        public ToolboxFilterOptions FilterOptions { get; } = new();

        /// <summary>
        /// Holds the toolbox menu option values; the setter is protected so subclasses can replace
        /// the whole set.
        /// </summary>
        public ToolBoxMenuOptions MenuOptions { get; protected set; } = new();

        /// <summary>
        /// SaveOptions writes settings only while this is true; UpdateViewOptions clears it while
        /// it copies incoming settings into FilterOptions and sets it again afterwards.
        /// </summary>
        private bool _canChangeSettings = true;

        private TaskCommand _openPackageManagerCommand;

#pragma warning disable CS0649 // Field 'ToolboxControlViewModel._favoritesVM'
        /// <summary>
        /// Replaced with a new FavoritesViewModel on every UpdateTree; UpdateFavorites fills its
        /// children.
        /// </summary>
        protected TreeNodeViewModel<ToolboxItemModel> _favoritesVM;
#pragma warning restore CS0649
#pragma warning disable CS0649 // Field 'ToolboxControlViewModel._recentsViewModel'
        /// <summary>
        /// Replaced with a new RecentViewModel on every UpdateTree; UpdateRecents fills its
        /// children.
        /// </summary>
        protected TreeNodeViewModel<ToolboxItemModel> _recentsViewModel;
#pragma warning restore CS0649 // Field 'ToolboxControlViewModel._recentsViewModel'
#pragma warning disable CS0649 // Field 'ToolboxControlViewModel._availableNodeViewModel'
        /// <summary>
        /// Root of installed activities, set by AddAvailableNodes; GetAvailableNodes and the Excel
        /// export read it, so it has no value until the first UpdateTree.
        /// </summary>
        protected TreeNodeViewModel<ToolboxItemModel> _availableNodeViewModel;
#pragma warning restore CS0649 // Field 'ToolboxControlViewModel._availableNodeViewModel'
        /// <summary>
        /// Result of the discovered builder's Setup; it is only reassigned when the discovered node
        /// is wanted.
        /// </summary>
        private TreeNodeViewModel<ToolboxItemModel> _discoveredNodeViewModel;

        /// <summary>
        /// Set through ref by AddModernClassicNode; when a rebuild adds no such node, these keep
        /// their earlier value.
        /// </summary>
        private TreeNodeViewModel<ToolboxItemModel> _modernVM;
        private TreeNodeViewModel<ToolboxItemModel> _classicVM;

        private bool _showModernButton;

        private bool _showClassicButton;

        private bool _showDiscoveredActivities;

        /// <summary>
        /// The discovered root needs both conditions: the type cache being enabled (mirrored into
        /// ShowDiscoveredActivities) and the user's ShowDiscovered option.
        /// </summary>
        private bool HasDiscoveredNode => ShowDiscoveredActivities && FilterOptions.ShowDiscovered;

        public bool ShowDiscoveredActivities
        {
            get => _showDiscoveredActivities;
            set => SetIfChanged(value, ref _showDiscoveredActivities);
        }

        /// <summary>
        /// Hiding either triggers or activities counts as an active search, so filtering runs and
        /// empty roots are hidden even when no text is typed.
        /// </summary>
        public override bool HasActiveSearch => base.HasActiveSearch || !FilterOptions.ShowTriggers || !FilterOptions.ShowActivities;

        protected readonly IFavoriteActivitiesService _favoriteActivitiesService;
        protected readonly IResourceIconsService _resourceIconsService;
#pragma warning disable CS0649 // Field 'ToolboxControlViewModel._items'
        /// <summary>
        /// Latest list from ActivityService_ActivitiesChanged; UpdateTree returns early while it is
        /// null or empty.
        /// </summary>
        protected IReadOnlyCollection<ActivityModel> _items;
#pragma warning restore CS0649 // Field 'ToolboxControlViewModel._items'

#pragma warning disable CS0649 // Field 'ToolboxControlViewModel._packageModels'
        /// <summary>
        /// Keyed by package name, so ToDictionary throws ArgumentException on a duplicate name; the
        /// predicates index it directly and throw KeyNotFoundException for an activity whose
        /// package is absent.
        /// </summary>
        protected IReadOnlyDictionary<string, PackageModernInfo> _packageModels;
#pragma warning restore CS0649 // Field 'ToolboxControlViewModel._packageModels'

        /// <summary>
        /// Wires all event sources, then defers first loading to the dispatcher. There it settles
        /// discovered visibility, waits for activity registration, subscribes to ActivitiesChanged
        /// and calls the handler once with the current list so the first tree is built. Last, it
        /// registers the option filter that runs FilterByOptions on tree nodes.
        /// </summary>
        public ToolboxControlViewModel(
            IActivityLoaderService activityService,
            IToolboxWindowService toolboxWindowService,
            IFavoriteActivitiesService favoriteActivitiesService,
            IRecentActivitiesService recentActivitiesService,
            Func<ToolboxControlViewModel, IDiscoveredNodeViewModelBuilder> discoveredNodeViewModelBuilderFactory,
            ITypeCacheService typeCacheService,
            ISimpleMessageBoxService messageBoxService,
            ICommandFactory commandFactory,
            IDispatcherService dispatcherService,
            ISettingsServiceWrapper settingsService,
            ActivityViewModel.Factory activityViewModelFactory,
            ITelemetryProvider telemetryProvider,
            Func<IProjectWrapper> projectService,
            IExcelService excelService,
            IModernFilterService filterService,
            IRefactoringsService refactoringsService,
            IResourceIconsService resourceIconsService,
            IActivitiesRegistrationService activitiesRegistrationService,
            ITriggerService triggerService) : base(commandFactory)
        {
            _toolboxWindowService = toolboxWindowService;
            _favoriteActivitiesService = favoriteActivitiesService;
            _recentActivitiesService = recentActivitiesService;
            _typeCacheService = typeCacheService;
            _messageBoxService = messageBoxService;
            _dispatcherService = dispatcherService;
            _telemetryProvider = telemetryProvider;
            _activityViewModelFactory = activityViewModelFactory;
            // The project service comes as a factory, which is invoked once here; the resolved
            // instance is kept for IsModernProject.
            _projectService = projectService();
            _excelService = excelService;
            _filterService = filterService;
            _refactoringsService = refactoringsService;
            _resourceIconsService = resourceIconsService;
            _triggerService = triggerService;

            _toolboxWindowService.ActivityDropped += ToolboxWindowService_ActivityDropped;
            _toolboxWindowService.SettingsChanged += ToolboxWindowService_SettingsChanged;

            _discoveredNodeViewModelBuilder = discoveredNodeViewModelBuilderFactory(this);
            // Any update from the discovered builder re-applies filtering, which also refreshes
            // root visibility through the FilterItems override.
            _discoveredNodeViewModelBuilder.NodeUpdated += (_, _) => FilterItems();

            settingsService.ActivitiesFilesDeleted += SettingsServiceWrapper_ActivitiesFilesDeleted;
            settingsService.SettingsChanged += SettingsService_SettingsChanged;
            typeCacheService.OrchestratorConnectionChanged += TypeCacheService_OrchestratorConnectionChanged;

            FilterOptions.PropertyChanged += FilterOptionsOnPropertyChanged;

            _openPackageManagerCommand = commandFactory.CreateTaskCommand(OpenPackageManager);

            _dispatcherService.BeginInvokeAsync(async () =>
            {
                await UpdateShowDiscoveredActivitiesAsync();
                await activitiesRegistrationService.WaitRegistrationAsync();
                activityService.ActivitiesChanged += ActivityService_ActivitiesChanged;
                // Called directly with the current activities, so the tree is built even if no
                // change event fires after subscribing.
                ActivityService_ActivitiesChanged(this, activityService.GetActivities());
            });

            // The stop condition returns false for every node, and the callback turns each
            // FilterByOptions result into node visibility.
            Filters.Add(new TreeNodeOperations.ShouldStopAction<ToolboxItemModel>(
                n => FilterNode(n, FilterByOptions, FilterByOptionsStopCondition, FilterByOptionsCallback)));
        }

        /// <summary>
        /// A SearchByDescription change with no text search can alter no result, so it is only
        /// saved; every other option change also refreshes visibility and filtering.
        /// </summary>
        private void FilterOptionsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ToolboxFilterOptions.SearchByDescription) && !HasActiveTextSearch)
            {
                _dispatcherService.BeginInvoke(async () => await SaveOptions(), false);
            }
            else
            {
                HandleOptionsChanged();
            }
        }

        /// <summary>
        /// The discovered node is only created inside UpdateTree, so a wanted node needs a full
        /// rebuild; otherwise a visibility pass is enough to hide an existing one.
        /// </summary>
        private async Task RefreshDiscoveredNodeAsync()
        {
            await _dispatcherService.InvokeAsync(async () =>
            {
                if (HasDiscoveredNode)
                {
                    UpdateTree();
                }
                else
                {
                    UpdateRootNodesVisibility();
                }
            });
        }

        /// <summary>
        /// Returns true only when the type cache state differs from ShowDiscoveredActivities,
        /// letting callers skip a refresh; the property is set on the dispatcher because it raises
        /// PropertyChanged.
        /// </summary>
        private async Task<bool> UpdateShowDiscoveredActivitiesAsync()
        {
            var isTypeCacheEnabled = await _typeCacheService.IsEnabled();
            if (isTypeCacheEnabled == ShowDiscoveredActivities)
            {
                return false;
            }

            await _dispatcherService.InvokeAsync(async () =>
            {
                ShowDiscoveredActivities = isTypeCacheEnabled;
            });

            return true;
        }

        /// <summary>
        /// Unlike SettingsService_SettingsChanged, this clears the builder cache and always
        /// refreshes, even when the enabled state is unchanged.
        /// </summary>
        private async void TypeCacheService_OrchestratorConnectionChanged(object sender, bool e)
        {
            _discoveredNodeViewModelBuilder.ClearCache();

            await UpdateShowDiscoveredActivitiesAsync();
            await RefreshDiscoveredNodeAsync();
        }

        /// <summary>
        /// Refreshes only when the type cache enabled state actually flipped.
        /// </summary>
        private async void SettingsService_SettingsChanged(object sender, EventArgs e)
        {
            if (await UpdateShowDiscoveredActivitiesAsync())
            {
                await RefreshDiscoveredNodeAsync();
            }
        }

        private void ToolboxWindowService_SettingsChanged(object sender, ToolboxViewOptions e)
        {
            Update();
        }

        /// <summary>
        /// Rebuilds from the already held _items; no reload of activities happens here.
        /// </summary>
        private void SettingsServiceWrapper_ActivitiesFilesDeleted(object sender, EventArgs e)
        {
            UpdateTree();
        }

        /// <summary>
        /// The order matters: options first, so the tree is built with the new grouping flags, then
        /// package models, which the availability predicates need, then the tree itself.
        /// </summary>
        private void Update()
        {
            UpdateViewOptions(_toolboxWindowService.CurrentSettings);

            UpdatePackageModels();

            UpdateTree();
        }

        private void UpdatePackageModels()
        {
            _packageModels = _filterService.GetPackageModels(_items).ToDictionary(x => x.PackageName);
        }

        /// <summary>
        /// Copies all seven options from the incoming settings, then calls HandleOptionsChanged
        /// once itself.
        /// </summary>
        private void UpdateViewOptions(ToolboxViewOptions options)
        {
            _canChangeSettings = false;

            FilterOptions.ShowActivities = options.ShowActivities;
            FilterOptions.ShowTriggers = options.ShowTriggers;
            FilterOptions.ShowDiscovered = options.ShowDiscovered;
            FilterOptions.GroupByPackages = options.GroupByPackage;
            FilterOptions.ShowCategories = options.ShowCategories;
            FilterOptions.SearchByDescription = options.SearchByDescription;
            FilterOptions.ShowDeveloper = options.ShowDeveloper;

            _canChangeSettings = true;

            HandleOptionsChanged();
        }

        public TaskCommand OpenPackageManagerCommand
        {
            get => _openPackageManagerCommand;
            set => SetIfChanged(value, ref _openPackageManagerCommand);
        }

        /// <summary>
        /// With categories shown it expands and selects the node whose name equals the namespace
        /// (case-sensitive); otherwise it selects the node named after the first operation
        /// (case-insensitive). First throws InvalidOperationException when nothing matches,
        /// including when there are no operations, because Equals(null) is false.
        /// </summary>
        public void FocusWebService(IWebServiceReference webService)
        {
            var availableNodes = GetAllNodes();
            if (FilterOptions.ShowCategories)
            {
                var category = availableNodes.First(node => node.Model.Name.Equals(webService.Namespace));
                category.IsExpanded = true;
                category.IsSelected = true;
            }
            else
            {
                availableNodes
                    .First(node => node.Model.Name.Equals(
                        webService.Operations.FirstOrDefault(),
                        StringComparison.OrdinalIgnoreCase))
                    .IsSelected = true;
            }
        }

        /// <summary>
        /// Maps a dropped invoke-workflow factory to the type the refactorings service reports,
        /// when it reports one, so the class name can match a model in the tree. Only a matched
        /// model is added to recents, and the refresh is deferred to the dispatcher.
        /// </summary>
        private void ToolboxWindowService_ActivityDropped(object sender, DroppedActivityEventArgs e)
        {
#pragma warning disable CA1508 // Avoid dead conditional code
            var activityClassName = e.ClassName;
            if (activityClassName == typeof(WorkflowHandling.WorkflowInvokeFactory).AssemblyQualifiedName)
            {
                var invokeWorkflowType = _refactoringsService.GetInvokeWorkflowActivityType();
                if (invokeWorkflowType != null)
                {
                    activityClassName = invokeWorkflowType.AssemblyQualifiedName;
                }
            }

            // Searches the descendants of every root and takes the first activity model with that
            // class name, so a favorite or recent copy can match before the installed one.
            var matchingModel =
                TreeItems.SelectMany(node => node.GetAllChildren())
                    .Select(node => node.Model)
                    .OfType<ActivityModel>()
                    .FirstOrDefault(m => m.ClassName == activityClassName);
#pragma warning restore CA1508 // Avoid dead conditional code

            if (matchingModel != null)
            {
                AddRecent(matchingModel);

                _dispatcherService.BeginInvokeAsync(async () =>
                {
                    await OnRefresh();
                });
            }
        }

        /// <summary>
        /// Favorites are rebuilt on every refresh; filtering is re-run only under an active search,
        /// so newly created favorite nodes obey it. The returned task is always already completed.
        /// </summary>
        public override Task OnRefresh()
        {
            UpdateFavorites();

            if (HasActiveSearch)
            {
                FilterItems();
            }

            OnPropertyChanged(nameof(FilteredChildren));

            TriggerRefreshCompleted();

            return Task.FromResult(true);
        }

        public virtual IEnumerable<ITreeNodeViewModel<ToolboxItemModel>> GetAvailableNodes()
        {
            return _availableNodeViewModel.GetAllChildren();
        }

        public virtual IEnumerable<ITreeNodeViewModel<ToolboxItemModel>> GetRecentNodes()
        {
            return _recentsViewModel.GetAllChildren();
        }

        /// <summary>
        /// Returns null, not an empty sequence, when no visible modern or classic root exists.
        /// </summary>
        public virtual IEnumerable<ITreeNodeViewModel<ToolboxItemModel>> GetModernClassicNodes()
        {
            var node = TreeItems.FirstOrDefault(node => node is ModernClassicViewModel && node.IsVisible);
            return node?.GetAllChildren();
        }

        /// <summary>
        /// Non-activity items such as categories are ignored. The work is deferred to the
        /// dispatcher: the item is recorded as recent, the view is refreshed, then the activity is
        /// inserted.
        /// </summary>
        protected override void OnExecuteItem(ITreeNodeViewModel<ToolboxItemModel> item, object context)
        {
            if (item?.Model is not ActivityModel activityModel)
            {
                return;
            }

            _dispatcherService.BeginInvokeAsync(async () =>
            {
                AddRecent(activityModel);
                await OnRefresh();

                // A model without a loaded Type is a discovered activity, so it is added through
                // the type cache with a double-click trigger; otherwise it is inserted by class
                // name, and a context that is not an ActivitySearchContext is passed as null.
                if (activityModel.Type == null)
                {
                    var discovered = DiscoveredActivitySearchResult.Create(activityModel, null, AddActivityTrigger.DoubleClick);

                    await _typeCacheService
                        .AddActivityInWorkflow(discovered, context);
                }
                else
                {
                    await _toolboxWindowService.InsertActivity(
                            activityModel.ClassName, context as ActivitySearchContext);
                }

                _telemetryProvider.TrackAction("ActivityUsedFromPackage", activityModel.PackageName);
            });
        }

        /// <summary>
        /// Only direct entries under the favorites root can be deleted; every other item is
        /// ignored.
        /// </summary>
        protected override void OnDeleteItem(ITreeNodeViewModel<ToolboxItemModel> item)
        {
            if (item is ActivityViewModel { Parent: FavoritesViewModel } activityViewModel)
            {
                activityViewModel.Delete();
            }
        }

        protected override void OnDisplayHelpItem(ITreeNodeViewModel<ToolboxItemModel> item)
        {
            if (item is ActivityViewModel activityViewModel)
            {
                activityViewModel.DisplayHelp();
            }
        }

        /// <summary>
        /// Non-activity nodes cannot be dragged. An activity carries two payloads: the raw model
        /// under a private key, read by OnDragOver and OnDrop, and the factory class name under the
        /// workflow designer's item type format so the designer can create it.
        /// </summary>
        public override System.Windows.DragDropEffects OnBeginDrag(object draggedObjectViewModel, IDataObject draggedDataObject)
        {
            var draggedActivityModel = (draggedObjectViewModel as TreeNodeViewModel<ToolboxItemModel>)?.Model as ActivityModel;
            if (draggedActivityModel is null)
            {
                return System.Windows.DragDropEffects.None;
            }

            draggedDataObject.SetData("RawObjectDragKey", draggedActivityModel);
            draggedDataObject.SetData(System.Activities.Presentation.DragDropHelper.WorkflowItemTypeNameFormat, draggedActivityModel.FactoryClassName);

            return System.Windows.DragDropEffects.Copy | System.Windows.DragDropEffects.Move;
        }

        /// <summary>
        /// Over the favorites root or one of its entries, a drop is allowed only for an activity
        /// that is not already a favorite; an existing favorite and every other target fall back to
        /// base behaviour.
        /// </summary>
        public override System.Windows.DragDropEffects OnDragOver(IDataObject draggedDataObject, object targetElementViewModel)
        {
            var draggedObject = draggedDataObject.GetData("RawObjectDragKey");
            if (draggedObject is ActivityModel activity)
            {
                if (targetElementViewModel is FavoritesViewModel ||
                    targetElementViewModel is ActivityViewModel { Parent: FavoritesViewModel })
                {
                    if (_favoriteActivitiesService.GetCurrentActivities().Any(am => am.ClassName == activity.ClassName))
                    {
                        return base.OnDragOver(draggedDataObject, targetElementViewModel);
                    }
                    return System.Windows.DragDropEffects.Copy | System.Windows.DragDropEffects.Move;
                }
            }
            return base.OnDragOver(draggedDataObject, targetElementViewModel);
        }

        /// <summary>
        /// A drop on favorites adds the dragged model and refreshes, which rebuilds the favorites
        /// node; every other target goes to the base implementation.
        /// </summary>
        public override async Task OnDrop(IDataObject draggedDataObject, object targetElementViewModel, DropTargetArea targetArea)
        {
            var draggedActivity = draggedDataObject.GetData("RawObjectDragKey");

            if (targetElementViewModel is FavoritesViewModel or ActivityViewModel { Parent: FavoritesViewModel })
            {
                var singleActivity = draggedActivity as ActivityModel;
                _favoriteActivitiesService.AddFavorite(singleActivity, true);
                await OnRefresh();
                return;
            }

            await base.OnDrop(draggedDataObject, targetElementViewModel, targetArea);
        }

        /// <summary>
        /// Triggers toolbox activation
        /// </summary>
        public void Activate()
        {
            ActivateTriggered?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Maps each model kind to its node view model: activities through the injected factory,
        /// package categories with type cache and icon services, plain categories with no extra
        /// services. Any other model kind throws NotSupportedException.
        /// </summary>
        protected override TreeNodeViewModel<ToolboxItemModel> OnCreateViewModel(ToolboxItemModel model,
            ITreeNodeViewModel<ToolboxItemModel> parentViewModel)
        {
            if (model is ActivityModel activityModel)
            {
                return _activityViewModelFactory(parentViewModel, activityModel);
            }

            if (model is PackageCategoryModel categoryModel)
            {
                return new PackageCategoryViewModel(parentViewModel, model, _typeCacheService, _resourceIconsService, _commandFactory);
            }

            if (model is CategoryModel)
            {
                return new CategoryViewModel(parentViewModel, model, null);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// A base match wins; otherwise activities are matched by the helper, which also looks at
        /// descriptions when SearchByDescription is on. Non-activity nodes that fail the base match
        /// return false.
        /// </summary>
        protected override bool FilterBySearchString(ITreeNodeViewModel<ToolboxItemModel> node)
        {
            if (base.FilterBySearchString(node))
            {
                return true;
            }

            if (node.Model is ActivityModel activity)
            {
                return ActivityModelHelper.IsMatching(activity, _searchString, FilterOptions.SearchByDescription, out _);
            }

            return false;
        }

        /// <summary>
        /// Non-activity nodes return false here and become visible only through a visible
        /// descendant walking up. When both kinds are shown, or the activity is still loading, it
        /// passes. Otherwise the trigger flag is computed once and cached on the model. For
        /// example, with ShowTriggers off and ShowActivities on, only non-triggers pass; with both
        /// off, non-triggers still pass, because the check only reads ShowTriggers.
        /// </summary>
        private bool FilterByOptions(ITreeNodeViewModel<ToolboxItemModel> node)
        {
            if (node.Model is not ActivityModel activity)
            {
                return false;
            }

            if (FilterOptions.ShowActivities && FilterOptions.ShowTriggers)
            {
                return true;
            }

            if (IsLoadingActivityModel(activity))
            {
                return true;
            }

            if (activity.IsTrigger == null)
            {
                bool isTrigger = _triggerService.IsTriggerActivity(activity.Type);

                activity.IsTrigger = isTrigger;
            }

            return FilterOptions.ShowTriggers ? activity.IsTrigger.Value : !activity.IsTrigger.Value;
        }

        /// <summary>
        /// A model without a class name is treated as a placeholder that is still loading.
        /// </summary>
        private static bool IsLoadingActivityModel(ActivityModel activityModel)
        {
            return string.IsNullOrEmpty(activityModel.ClassName);
        }

        private bool FilterByOptionsStopCondition(ITreeNodeViewModel<ToolboxItemModel> node, bool value)
        {
            return false;
        }

        /// <summary>
        /// A pass makes the node and every ancestor visible; a failure hides only this node and
        /// leaves its ancestors as they are.
        /// </summary>
        private void FilterByOptionsCallback(ITreeNodeViewModel<ToolboxItemModel> node, bool conditionResult)
        {
            if (conditionResult)
            {
                node.WalkUp(n => n.IsVisible = true);
            }
            else
            {
                node.IsVisible = false;
            }
        }

        /// <summary>
        /// For example, in a package that uses modern, every activity except classic ones is
        /// available; in any other package, every activity except modern ones is.
        /// </summary>
        private bool IsActivityAvailable(ActivityModel activity)
        {
            return _packageModels[activity.PackageName].PackageUsesModern ? !activity.IsConsideredClassic() : !activity.IsConsideredModern();
        }

        /// <summary>
        /// Clears and rebuilds all roots in a fixed order, which is also their display order:
        /// favorites, recents, installed, modern, classic, discovered. Favorites and recents are
        /// refilled only when the installed root holds at least one activity, because they are
        /// restricted to those activities.
        /// </summary>
        protected virtual void UpdateTree()
        {
            if (!(_items?.Count > 0))
            {
                Debug.Assert(false, "No items to initialize.");
                return;
            }

            TreeItems.Clear();

            AddFavorites();
            AddRecents();

            // The only activities excluded are business ones that are not development, modern or
            // classic; the modern and classic roots below use the full _items list instead.
            var consideredActivities = _items.Where(a => a.IsDevelopment || a.IsModern || a.IsClassic || (!a.IsBusiness && !a.IsDevelopment));

            AddAvailableNodes(consideredActivities);

            AddModernIfNeeded(_items, strings.ActivitiesToolWindow_Modern, ShouldShowUnderModern, ref _modernVM);
            AddClassicIfNeeded(_items, strings.ActivitiesToolWindow_Classic, ShouldShowUnderClassic, ref _classicVM);

            AddDiscoveredNodeIfNeeded();
            ExpandNodes();

            if (_availableNodeViewModel.GetAllChildren().Select(vm => vm.Model as ActivityModel).Any(am => am is not null))
            {
                UpdateFavorites();
                UpdateRecents();
            }

            UpdateRootNodesVisibility();
        }

        protected void AddFavorites()
        {
            _favoritesVM = new FavoritesViewModel(this);
            TreeItems.Add(_favoritesVM);
        }

        protected void AddRecents()
        {
            _recentsViewModel = new RecentViewModel(this);
            TreeItems.Add(_recentsViewModel);
        }

        /// <summary>
        /// Builds the model tree for the activities that pass the condition using the current
        /// grouping flags, wraps it in an AvailableViewModel, creates the child view models
        /// depth-first, prunes empty categories and appends the root.
        /// </summary>
        private TreeNodeViewModel<ToolboxItemModel> CreateNodeWithCondition(
            IEnumerable<ActivityModel> consideredActivities,
            Func<ActivityModel, bool> condition)
        {
            var emptyTreeNodeModel = new AvailableViewModel(
                ActivityTreeBuilder.GenerateTree(strings.ActivitiesToolWindow_InstalledNode,
                    consideredActivities, condition, FilterOptions.GroupByPackages, FilterOptions.ShowCategories), this);

            emptyTreeNodeModel.SyncChildrenDepthFirst(CreateNode);

            //Delete empty category nodes that were not filtered out. Reason: categories are built separately from folders and from packages.
            emptyTreeNodeModel.RemoveChildren(vm => vm.Model is CategoryModel && vm.Children.Count == 0);

            TreeItems.Add(emptyTreeNodeModel);

            return emptyTreeNodeModel;
        }

        private void AddAvailableNodes(IEnumerable<ActivityModel> consideredActivities)
        {
            // Materialises the lazy Where once, so the predicate is not re-run on each enumeration
            // during tree building.
            var activityArray = consideredActivities.ToArray();

            _availableNodeViewModel = CreateNodeWithCondition(activityArray, IsActivityAvailable);
        }

        /// <summary>
        /// Shows the modern toggle only when at least one activity passes the filter, and adds the
        /// root node only in that case.
        /// </summary>
        private void AddModernIfNeeded(IEnumerable<ActivityModel> consideredActivities,
            string label, Func<ActivityModel, bool> activityFilter, ref TreeNodeViewModel<ToolboxItemModel> rootNode)
        {
            if (!consideredActivities.Any(x => activityFilter(x)))
            {
                ShowModernButton = false;
                return;
            }

            ShowModernButton = true;
            AddModernClassicNode(consideredActivities, label, activityFilter, ref rootNode);
        }

        private void AddClassicIfNeeded(IEnumerable<ActivityModel> consideredActivities,
           string label, Func<ActivityModel, bool> activityFilter, ref TreeNodeViewModel<ToolboxItemModel> rootNode)
        {
            if (!consideredActivities.Any(x => activityFilter(x)))
            {
                ShowClassicButton = false;
                return;
            }

            ShowClassicButton = true;
            AddModernClassicNode(consideredActivities, label, activityFilter, ref rootNode);
        }

        /// <summary>
        /// Same building steps as CreateNodeWithCondition, but with a default tree renamed to the
        /// given label, wrapped in a ModernClassicViewModel, and written back to the caller's field
        /// through ref.
        /// </summary>
        private void AddModernClassicNode(IEnumerable<ActivityModel> consideredActivities,
            string label, Func<ActivityModel, bool> activityFilter, ref TreeNodeViewModel<ToolboxItemModel> rootNode)
        {
            var model = ActivityTreeBuilder.GenerateDefaultTree
            (
                consideredActivities,
                activityFilter,
                FilterOptions.GroupByPackages,
                FilterOptions.ShowCategories
            );
            model.Name = label;
            var availableNodeViewModel = new ModernClassicViewModel(model, this);

            availableNodeViewModel.SyncChildrenDepthFirst(CreateNode);

            //Delete empty category nodes that were not filtered out. Reason: categories are built separately from folders and from packages.
            availableNodeViewModel.RemoveChildren(vm => vm.Model is CategoryModel && vm.Children.Count == 0);

            this.TreeItems.Add(availableNodeViewModel);

            rootNode = availableNodeViewModel;
        }

        /// <summary>
        /// Passes the current package names to the builder so it can tell discovered activities
        /// apart from installed packages.
        /// </summary>
        protected void AddDiscoveredNodeIfNeeded()
        {
            if (!HasDiscoveredNode)
            {
                return;
            }

            _discoveredNodeViewModel = _discoveredNodeViewModelBuilder.Setup(_packageModels.Keys.ToHashSet());
        }

        /// <summary>
        /// The exact complement of IsActivityAvailable for modern items: modern activities from
        /// packages that do not use modern end up here instead of under the installed root.
        /// </summary>
        private bool ShouldShowUnderModern(ActivityModel activity)
        {
            return !_packageModels[activity.PackageName].PackageUsesModern && activity.IsConsideredModern();
        }

        /// <summary>
        /// Classic activities from packages that use modern end up here instead of under the
        /// installed root.
        /// </summary>
        private bool ShouldShowUnderClassic(ActivityModel activity)
        {
            return _packageModels[activity.PackageName].PackageUsesModern && activity.IsConsideredClassic();
        }

        /// <summary>
        /// Returns false when the project service is missing.
        /// </summary>
        private bool IsModernProject()
        {
            return _projectService?.GetModernBehavior() ?? false;
        }

        /// <summary>
        /// After the base clears the search, root visibility is recomputed so roots hidden as empty
        /// reappear.
        /// </summary>
        public override void ClearSearch()
        {
            base.ClearSearch();
            UpdateRootNodesVisibility();
        }

        private void AddRecent(ActivityModel activityModel)
        {
            _recentActivitiesService.AddRecent(activityModel);
            UpdateRecents();
        }

        /// <summary>
        /// Stores the new list, rebuilds everything through Update, then notifies listeners; it
        /// runs both on the first load from the constructor and on later changes.
        /// </summary>
        private void ActivityService_ActivitiesChanged(object sender, IReadOnlyCollection<ActivityModel> items)
        {
            _items = items;
            Update();
            ActivitiesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// First resets each known root: favorites and recents become visible, discovered follows
        /// HasDiscoveredNode, and modern and classic follow their toggles. Then, under an active
        /// search, roots with no filtered children are hidden unless they are marked always
        /// visible.
        /// </summary>
        protected void UpdateRootNodesVisibility()
        {
            if (_favoritesVM is not null)
            {
                _favoritesVM.IsVisible = true;
            }


            if (_recentsViewModel is not null)
            {
                _recentsViewModel.IsVisible = true;
            }

            if (_discoveredNodeViewModel is not null)
            {
                _discoveredNodeViewModel.IsVisible = HasDiscoveredNode;
            }

            if (_modernVM is not null)
            {
                _modernVM.IsVisible = FilterOptions.ModernToggle;
            }

            if (_classicVM is not null)
            {
                _classicVM.IsVisible = FilterOptions.ClassicToggle;
            }

            //Reason: we don't want to show empty node if we don't show back the active filter
            if (HasActiveSearch)
            {
                var nodesToHide =
                    TreeItems.Where(n => !n.FilteredChildren.Any() && !n.AlwaysVisible);
                foreach (var node in nodesToHide)
                {
                    node.IsVisible = false;
                }
            }

            UpdateFilterResults();
        }

        /// <summary>
        /// The discovered builder gets the text before the base search runs, so its node can update
        /// from the same query.
        /// </summary>
        public override void SearchFor(string searchString)
        {
            if (HasDiscoveredNode)
            {
                _discoveredNodeViewModelBuilder.Update(searchString);
            }
            base.SearchFor(searchString);
        }

        /// <summary>
        /// Every filtering pass ends with a visibility pass, so roots emptied by the filter are
        /// hidden.
        /// </summary>
        protected override void FilterItems()
        {
            base.FilterItems();

            UpdateRootNodesVisibility();
        }

        /// <summary>
        /// Holding exactly Control turns expand-all into an Excel export of the installed root. A
        /// cancelled dialog does nothing, and export exceptions are traced and swallowed inside the
        /// discarded dispatcher task.
        /// </summary>
        protected override void OnExpandAll()
        {
            if (Keyboard.Modifiers != ModifierKeys.Control)
            {
                base.OnExpandAll();
                return;
            }

            var filePath = _messageBoxService.ShowSaveAsDialog(
                strings.ExportToExcel_Label,
                strings.ExportToExcel_Label,
                ".xlsx");

            if (!string.IsNullOrEmpty(filePath))
            {
                _ = _dispatcherService.InvokeAsync(async () =>
                {
                    try
                    {
                        await ExportActivitiesFromToolbox.Export(_excelService, _availableNodeViewModel, filePath);
                    }
                    catch (Exception e)
                    {
                        e.Trace();
                    }
                });
            }
        }

        /// <summary>
        /// This is used for favorites and recent and activity deletion
        /// </summary>
        protected virtual IEnumerable<ActivityModel> GetAllowedActivities()
        {
            // Uses the first AvailableViewModel root and returns every activity model among its
            // descendants.
            var available = TreeItems.FirstOrDefault(node => node is AvailableViewModel);

            return available.GetAllChildren()
                            .Select(vm => vm.Model as ActivityModel)
                            .Where(am => am is not null);
        }

        /// <summary>
        /// Pushes the allowed list to the service with a limit of int.MaxValue, then rebuilds the
        /// favorites children from the service's current list. The entries are not always visible,
        /// so a search can hide them.
        /// </summary>
        protected void UpdateFavorites(IEnumerable<ActivityModel> activities)
        {
            ((IActivitiesService)_favoriteActivitiesService).SetAllowedActivities(activities.ToList(), int.MaxValue);

            var favoritesNode = TreeItems.FirstOrDefault(node => node is FavoritesViewModel);

            if (favoritesNode is null)
            {
                return;
            }

            // Children are cleared only after the current list is read, so an empty list leaves
            // the node empty rather than stale.
            var currentActivities = _favoriteActivitiesService.GetCurrentActivities();
            favoritesNode.Children.Clear();

            foreach (var activity in currentActivities)
            {
                var node = CreateNode(activity, favoritesNode);

                node.Icon = activity.Icon;
                node.AlwaysVisible = false;

                favoritesNode.Children.Add(node);
            }
        }

        private void UpdateFavorites()
        {
            UpdateFavorites(GetAllowedActivities());
        }

        private void UpdateRecents()
        {
            UpdateRecents(GetAllowedActivities());
        }

        /// <summary>
        /// Same steps as UpdateFavorites, but on the recents service and the stored recents node;
        /// the recents entries keep the default AlwaysVisible value.
        /// </summary>
        protected void UpdateRecents(IEnumerable<ActivityModel> activities)
        {
            _recentActivitiesService.SetAllowedActivities(activities.ToList());

            if (_recentsViewModel is null)
            {
                return;
            }

            var currentActivities = _recentActivitiesService.GetCurrentActivities();
            _recentsViewModel.Children.Clear();
            foreach (var activity in currentActivities)
            {
                var node = CreateNode(activity, _recentsViewModel);

                node.Icon = activity.Icon;

                _recentsViewModel.Children.Add(node);
            }
        }

        /// <summary>
        /// Passes the current search text to the package manager.
        /// </summary>
        private Task OpenPackageManager()
        {
            return _toolboxWindowService.OpenPackageManager(SearchString);
        }

        /// <summary>
        /// Defers the save-and-refresh pass to the dispatcher, so several option changes made in
        /// one go each schedule a pass instead of running inline.
        /// </summary>
        protected void HandleOptionsChanged()
        {
            _dispatcherService.BeginInvoke(async () =>
            {
                await HandleOptionsChangedInternal();
            }, false);
        }

        /// <summary>
        /// Saves first, then recomputes root visibility, then re-filters only when a search or
        /// option filter is active.
        /// </summary>
        private async Task HandleOptionsChangedInternal()
        {
            await SaveOptions();
            UpdateRootNodesVisibility();
            if (HasActiveSearch)
            {
                FilterItems();
            }
        }

        /// <summary>
        /// Sends a snapshot of all seven filter options; nothing is written while UpdateViewOptions
        /// is copying settings in.
        /// </summary>
        private async Task SaveOptions()
        {
            if (_canChangeSettings)
            {
                var newSettings = new ToolboxViewOptions
                {
                    ShowActivities = FilterOptions.ShowActivities,
                    ShowTriggers = FilterOptions.ShowTriggers,
                    ShowDiscovered = FilterOptions.ShowDiscovered,
                    GroupByPackage = FilterOptions.GroupByPackages,
                    ShowCategories = FilterOptions.ShowCategories,
                    SearchByDescription = FilterOptions.SearchByDescription,
                    ShowDeveloper = FilterOptions.ShowDeveloper
                };

                await _toolboxWindowService.ChangeSettings(newSettings);
            }
        }

        /// <summary>
        /// Finds the top-level ancestor of the given node and searches only roots with the same
        /// display name. A node matches by PathEquals when the model supports it, or by Equals
        /// otherwise, and a match is selected and becomes SelectedItem.
        /// </summary>
        public override void TrySetSelectedItem(object item)
        {
            if (item is not TreeNodeViewModel<ToolboxItemModel> nodeToSelect)
            {
                return;
            }

            var pathCheck = nodeToSelect.Model as IPathEquals;
            var categName = GetFirstLevelCategory(nodeToSelect)?.DisplayName;

            TreeItems
                .Where(root => root.DisplayName == categName)
                .ForEach(root =>
                {
                    root.ConditionalWalkDown(node =>
                    {
                        if ((pathCheck?.PathEquals(node.Model) ?? node.Model.Equals(nodeToSelect.Model)))
                        {
                            node.IsSelected = true;
                            SelectedItem = node;
                            return true;
                        }

                        return false;
                    });
                });
        }

        /// <summary>
        /// Follows Parent links to the root node; a node without a parent is returned as is, and
        /// null input returns null.
        /// </summary>
        private ITreeNodeViewModel<ToolboxItemModel> GetFirstLevelCategory(ITreeNodeViewModel<ToolboxItemModel> item)
        {
            var firstLevel = item;
            while (firstLevel?.Parent is not null)
            {
                firstLevel = firstLevel.Parent;
            }

            return firstLevel;
        }
    }
}
