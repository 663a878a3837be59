/*
 * Fills the discovered-packages node with activities from the type cache search service whose
 * packages are not installed. Setup attaches the node to the toolbox tree and starts the first
 * build; with no search text, packages are fetched once and each appears as one activity model
 * until its node is expanded, which fetches and keeps that package's real activities. With search
 * text, matching activities are fetched and kept for that search string. Each fetch runs on the
 * thread pool and its result is applied through the synchronization context current when the fetch
 * starts, so Setup, Update and expansion need a thread that has one. Starting a new build cancels
 * any fetch still pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelemetryClient.Util;
using UiPath.Shared.Threading;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Orchestrator.TypeCache.Models;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache.Models;

namespace UiPath.Studio.Plugin.Workflow.Toolbox.TypeCache
{
    internal sealed class DiscoveredNodeViewModelBuilder : IDiscoveredNodeViewModelBuilder
    {
        // package categories with their activities destined to be installed
        private Dictionary<ActivityModel, ActivitiesPackageDto> _packagesDictionary;

        // package categories with their activities destined to be installed
        private Dictionary<Int32, ActivityModel[]> _packageActivitiesDictionary;

        /// <summary>
        /// Cached search results as a deferred LINQ query, filtered against _installedPackagesIds
        /// each time it is enumerated; null means the current search has not been fetched yet.
        /// </summary>
        private IEnumerable<ActivityModel> _searchedActivities;

        /// <summary>
        /// Shared by the current build and any package expansions it starts; replaced whenever a
        /// new build begins.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private HashSet<string> _installedPackagesIds = new HashSet<string>();
        /// <summary>
        /// Starts empty, so Update with an empty string right after construction does nothing,
        /// while after ClearCache sets it to null any string, even empty, counts as new.
        /// </summary>
        private string _searchedString = String.Empty;
        private readonly DiscoveredNodeViewModel _nodeViewModel;
        private readonly ToolboxControlViewModel _treeViewModel;
        private readonly ITypeCacheSearchService _typeCacheSearchService;
        private readonly IDispatcherService _dispatcherService;

        public event EventHandler<EventArgs> NodeUpdated;

        public DiscoveredNodeViewModelBuilder(ToolboxControlViewModel treeViewModel,
                                              ITypeCacheSearchService typeCacheSearchService,
                                              IDispatcherService dispatcherService)
        {
            _treeViewModel = treeViewModel;
            _typeCacheSearchService = typeCacheSearchService;
            _dispatcherService = dispatcherService;
            _nodeViewModel = new DiscoveredNodeViewModel(_treeViewModel);
        }

        public DiscoveredNodeViewModel Setup(HashSet<string> installedPackagesIds)
        {
            _installedPackagesIds = installedPackagesIds;
            // Excluded ids are added to the caller's set itself, because the reference is kept
            // rather than copied.
            _typeCacheSearchService.ExcludedPackageIds.ForEach(p => _installedPackagesIds.Add(p));
            _treeViewModel.TreeItems.Add(_nodeViewModel);
            // Prunes packages that are now installed from a package map left by an earlier build;
            // when no map exists it does nothing.
            UpdatePackageActivitiesDictionary();
            Update();
            return _nodeViewModel;
        }

        public void Update(String searchString)
        {
            // A repeated search keeps the cached results and any running fetch; a new one drops
            // the cache before rebuilding.
            if (searchString == _searchedString) return;

            _searchedActivities = null;
            _searchedString = searchString;
            Update();
        }

        public void ClearCache()
        {
            // Null caches force fresh service calls on the next build.
            _searchedString = default;
            _searchedActivities = default;
            _packageActivitiesDictionary = default;
        }

        private void Update()
        {
            // Cancels whatever fetch or expansion is still pending, so a late result from an older
            // search cannot overwrite this build.
            var cancellationToken = GetCancellationToken(true);

            if (!String.IsNullOrEmpty(_searchedString))
            {
                GenerateSearchResultsNodes(cancellationToken);
                return;
            }

            GeneratePackagesNodes(cancellationToken);
        }

        private void UpdatePackageActivitiesDictionary()
        {
            if (_packageActivitiesDictionary is null) return;
            // A package entry counts as installed by the PackageName of its first activity;
            // entries with no activities are kept.
            _packageActivitiesDictionary
                .Where(kv => kv.Value.Any() && _installedPackagesIds.Contains(kv.Value.First().PackageName))
                .Select(kv => kv.Key).ToList()
                .ForEach(i => _packageActivitiesDictionary.Remove(i));
        }

        private void GenerateSearchResultsNodes(CancellationToken cancellationToken)
        {
            // Rebuilding from the cached query avoids another service call for the same search.
            if (_searchedActivities != null)
            {
                GenerateNodes(_nodeViewModel, _searchedActivities);
                return;
            }

            var searchOptions = new CloudSearchOptions
            {
                SearchedText = _searchedString
            };

            Task.Run(async () => await _typeCacheSearchService.GetActivitiesAsync(searchOptions, cancellationToken),
                     cancellationToken)
                .ContinueWith(t =>
                {
                    // Faulted or cancelled fetches, or ones overtaken by a newer build, leave the
                    // tree untouched; t.Result is read only after this check.
                    if (t.Exception != null || t.IsCanceled || cancellationToken.IsCancellationRequested) return;
                    _searchedActivities = t.Result.Where(a => !_installedPackagesIds.Contains(a.PackageName));
                    GenerateNodes(_nodeViewModel, _searchedActivities);
                }, TaskScheduler.FromCurrentSynchronizationContext())
                .DoNotAwait();
        }

        private void GeneratePackagesNodes(CancellationToken cancellationToken)
        {
            if (_packageActivitiesDictionary != null)
            {
                GeneratePackagesNodes();
                return;
            }

            Task.Run(async () => await _typeCacheSearchService.GetActivitiesPackagesAsync(cancellationToken), cancellationToken)
                .ContinueWith(t =>
                {
                    if (t.Exception != null || t.IsCanceled || cancellationToken.IsCancellationRequested) return;
                    // Each uninstalled package becomes one activity model built by
                    // AsDummyActivityModel, keyed back to its package so expansion can find it.
                    _packagesDictionary = t.Result.Where(p => !_installedPackagesIds.Contains(p.Name))
                                                  .ToDictionary(p => p.AsDummyActivityModel(), p => p);
                    // Each package id starts mapped to that single model; expanding the package
                    // later replaces the array with its real activities.
                    _packageActivitiesDictionary =
                        _packagesDictionary.ToDictionary(kv => kv.Value.Id, kv => new[] {kv.Key});
                    GeneratePackagesNodes();
                }, TaskScheduler.FromCurrentSynchronizationContext())
                .DoNotAwait();
        }

        private void GeneratePackagesNodes()
        {
            // This overload needs the package map, so both callers check or fill it first.
            if (_packageActivitiesDictionary is null)
            {
                throw new InvalidOperationException($"{nameof(_packageActivitiesDictionary)} is null");
            }

            var activities = _packageActivitiesDictionary.SelectMany(kv => kv.Value);
            // Passing true groups by package regardless of the user's GroupByPackages filter.
            GenerateNodes(_nodeViewModel, activities, true);
        }

        private void GenerateNodes(TreeNodeViewModel<ToolboxItemModel> categoryNode,
                                   IEnumerable<ActivityModel> activities,
                                   Boolean? groupByPackages = default)
        {
            // A null list leaves the node's current children, including the loading entry,
            // untouched.
            if (activities is null)
            {
                return;
            }

            var filterOptions = _treeViewModel.FilterOptions;
            var categoryModel = categoryNode.Model as CategoryModel;
            // The user's setting applies only when the caller gave no explicit choice.
            groupByPackages ??= filterOptions.GroupByPackages;
            // Clears both view nodes and model children so the rebuilt model and the synced view
            // start from the same empty state.
            ClearCategoryChildren(categoryNode);

            foreach (var activity in activities)
            {
                ActivityTreeBuilder.AddActivityToTree(categoryModel,
                                                      activity,
                                                      groupByPackages.Value,
                                                      filterOptions.ShowCategories);
            }

            // View nodes are created from the rebuilt model through the tree view model's node
            // factory, walking depth first.
            categoryNode.SyncChildrenDepthFirst(_treeViewModel.CreateNode);

            // Only direct children are watched for expansion; nested nodes get no handler from
            // this call.
            categoryNode.Children.ForEach(n => n.PropertyChanged += NodeChild_PropertyChanged);
            NodeUpdated?.Invoke(this, EventArgs.Empty);
        }

        private void NodeChild_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Until a package list has loaded there is no package to fetch, so the event is
            // ignored.
            if (_packagesDictionary is null || _packageActivitiesDictionary is null) return;
            // Reacts only to a node becoming expanded; collapsing and other property changes are
            // ignored.
            if (!(sender is TreeNodeViewModel<ToolboxItemModel> node) ||
                e.PropertyName != nameof(TreeNodeViewModel<ToolboxItemModel>.IsExpanded) ||
                !node.IsExpanded)
                return;

            var activityModel = GetActivityModel(node);
            // Only packages still in _packagesDictionary are fetched; removing the entry after
            // loading means later expansions of the same package fetch nothing.
            if (activityModel != null &&
                _packagesDictionary.TryGetValue(activityModel, out var package))
            {
                // Reuses the current build's token, so a new search or package build also cancels
                // this expansion fetch.
                var cancellationToken = GetCancellationToken(false);
                Task.Run(async () => await _typeCacheSearchService.GetPackageActivitiesAsync(package, cancellationToken),
                         cancellationToken)
                    .ContinueWith(t =>
                    {
                        if (t.Exception != null || t.IsCanceled || cancellationToken.IsCancellationRequested) return;
                        var activities = t.Result.ToArray();

                        _packagesDictionary.Remove(activityModel);
                        // Storing the real activities under the package id lets a later full
                        // rebuild show them instead of the single initial model.
                        _packageActivitiesDictionary[package.Id] = activities;

                        // Only this package node is rebuilt, without package grouping since all
                        // its activities come from one package, and it is then selected.
                        GenerateNodes(node, activities, groupByPackages: false);
                        node.IsSelected = true;
                    }, TaskScheduler.FromCurrentSynchronizationContext())
                    .DoNotAwait();
            }
        }

        private static void ClearCategoryChildren(TreeNodeViewModel<ToolboxItemModel> categoryNode)
        {
            categoryNode.Children.Clear();
            categoryNode.Model.ClearChildren();
        }

        private CancellationToken GetCancellationToken(Boolean cancelPrevious)
        {
            // With cancelPrevious false an existing source is shared; otherwise, or when none
            // exists yet, the old one is cancelled and disposed and a fresh one is created.
            if (_cancellationTokenSource != null && !cancelPrevious)
            {
                return _cancellationTokenSource.Token;
            }
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();
            return _cancellationTokenSource.Token;
        }

        internal static ActivityModel GetActivityModel(ITreeNodeViewModel<ToolboxItemModel> node)
        {
            // Walks down first children until an ActivityViewModel is found, for example package
            // node, then its first category, then that category's first activity; a null node or a
            // non-activity node without children yields null.
            if (node is null)
            {
                return default;
            }

            if (node is ActivityViewModel activityViewModel)
            {
                return activityViewModel.Model as ActivityModel;
            }

            return GetActivityModel(node.Children.FirstOrDefault<ITreeNodeViewModel<ToolboxItemModel>>());
        }
    }
}
