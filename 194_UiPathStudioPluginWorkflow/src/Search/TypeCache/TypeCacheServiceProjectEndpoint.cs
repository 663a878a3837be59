/*
 * Runs in the project process and serves discovered-activity data from the online type cache.
 * IsEnabled turns the feature on only for a Windows target framework, with the plugin setting on
 * and Orchestrator connected. The connection state is cached, and connection-change events keep it
 * current and republish it. Search and package queries go to the type cache client and are mapped
 * to activity models. Adding a discovered activity goes to the shell endpoint through the proxy;
 * the shell installs the package and then calls the string-based AddActivityInWorkflow here to
 * insert the activity into the designer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Shared;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Orchestrator.TypeCache.Services;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache.Models;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.Search.TypeCache
{
    internal sealed class TypeCacheServiceProjectEndpoint
        : TwoWayProjectEndpointBase<ITypeCacheServiceShellEndpoint>, ITypeCacheServiceProjectEndpoint, ITypeCacheService
    {
        private static readonly string[] _excludedPackageIds = { "System.Activities" };

        public IReadOnlyCollection<string> ExcludedPackageIds => _excludedPackageIds;

        /// <summary>
        /// Stays null until first needed. IsEnabled fills it lazily and the connection-change
        /// handler overwrites it, so later calls skip the settings query.
        /// </summary>
        private bool? _isOrchestratorConnected;

        private readonly IProjectWrapper _projectService;
        private readonly ITypeCacheClientService _typeCacheClientService;
        private readonly IConnectionSettingsService _connectionSettingsService;
        private readonly ISettingsServiceWrapper _settingsService;
        private readonly ISimpleDocumentService _documentService;
        private readonly IDispatcherService _dispatcherService;

        public TypeCacheServiceProjectEndpoint(
          ITypeCacheClientService typeCacheClientService,
          IConnectionSettingsService connectionSettingsService,
          Func<IProjectWrapper> projectService,
          ISettingsServiceWrapper settingsService,
          ISimpleDocumentService documentService,
          IDispatcherService dispatcherService)
        {
            _projectService = projectService();
            _typeCacheClientService = typeCacheClientService;
            _connectionSettingsService = connectionSettingsService;
            _settingsService = settingsService;
            _documentService = documentService;
            _dispatcherService = dispatcherService;

            // Stays subscribed for the endpoint's lifetime. The handler both refreshes the cached
            // state and raises OrchestratorConnectionChanged.
            connectionSettingsService.ConnectionChanged += ConnectionSettingsService_ConnectionChanged;
        }

        public async Task<bool> IsEnabled()
        {
            // Comparing with != true also returns false when there is no project wrapper, because
            // the null-conditional then yields null.
            if (_projectService?.GetTargetFramework().Equals(UiPath.Shared.TargetFramework.Windows) != true)
            {
                return false;
            }

            if (_settingsService.GetWorkflowPluginSettings().EnableDiscoveredActivities == false)
            {
                return false;
            }

            // Checked last, so the connection query runs only for Windows projects with the
            // setting on, and only once until the connection changes.
            _isOrchestratorConnected ??= await IsOrchestratorConnected();

            return _isOrchestratorConnected.Value;
        }

        public event EventHandler<bool> OrchestratorConnectionChanged;

        public Task<UiPath.Studio.Orchestrator.TypeCache.Models.ActivitiesPackageDto[]> GetActivitiesPackagesAsync(CancellationToken cancellationToken = default)
            => _typeCacheClientService.GetActivitiesPackagesAsync(cancellationToken);

        /// <summary>
        /// Activities that fail mapping come back as null and are filtered out.
        /// </summary>
        public async Task<IEnumerable<UiPath.Studio.Plugin.Workflow.Toolbox.ActivityModel>> GetPackageActivitiesAsync(
            UiPath.Studio.Orchestrator.TypeCache.Models.ActivitiesPackageDto package,
            CancellationToken cancellationToken = default)
            => (await _typeCacheClientService.GetPackageActivitiesAsync(package.Id, cancellationToken))
                .Select(a => a.AsActivityModel(package))
                .Where(a => a != null);

        public async Task<IEnumerable<UiPath.Studio.Plugin.Workflow.Toolbox.ActivityModel>> GetActivitiesAsync(
          UiPath.Studio.Orchestrator.TypeCache.Models.CloudSearchOptions searchOptions,
          CancellationToken cancellationToken = default)
        {
            // Cancellation gives an empty list instead of an exception. Any other failure from the
            // client reaches the caller.
            try
            {
                UiPath.Studio.Orchestrator.TypeCache.Models.ActivitiesSearchResultsDto searchResult = await _typeCacheClientService.GetActivitiesAsync(searchOptions, cancellationToken);
                return searchResult.AsActivitiesModels();
            }
            catch (OperationCanceledException)
            {
                return Enumerable.Empty<UiPath.Studio.Plugin.Workflow.Toolbox.ActivityModel>();
            }
        }

        public Task AddActivityInWorkflow(
            Models.DiscoveredActivitySearchResult searchResult,
            object addActivityContext)
        {
            // When the caller gives no context, a search context is built from the selected item
            // of the active designer, so the activity can be placed relative to that selection.
            // With no designer or no selection, the reference stays null.
            addActivityContext = addActivityContext != null ? addActivityContext
                : new Contracts.Search.ActivitySearchContext()
                {
                    SelectedActivityIdRef = _documentService.GetActiveDesigner()?.GetSelectedModelItem()?.GetActivityIdRef()
                };

            // Analytics from the result are copied only into search contexts; other context types
            // pass through unchanged.
            if (addActivityContext is Contracts.Search.ActivitySearchContext searchContext)
            {
                searchContext.Analytics = searchResult.Analytics;
            }

            // Both arguments are wrapped for the shell endpoint, which installs the package before
            // sending the insertion back here.
            return _proxy.AddActivityInWorkflow(JsonValueFactory.Create(searchResult), JsonValueFactory.Create(addActivityContext));
        }

        public Task ManagePackage(Models.DiscoveredActivitySearchResult searchResult)
                    => _proxy.ManagePackage(JsonValueFactory.Create(searchResult));

        public Task AddPackageInProject(Models.DiscoveredActivitySearchResult searchResult)
            => _proxy.AddPackageInProject(JsonValueFactory.Create(searchResult));

        /// <summary>
        /// Called back from the shell after the package is installed. An empty class name does
        /// nothing. The returned task completes once the work is queued on the dispatcher, not
        /// after the activity is inserted.
        /// </summary>
        public async Task AddActivityInWorkflow(string activityClassName, JsonValue<object> addActivityContext, string workflowFilePath)
        {
            if (string.IsNullOrEmpty(activityClassName))
            {
                return;
            }

            _ = _dispatcherService.BeginInvokeAsync(async () =>
            {
                var designer = await _documentService.GetDesignerByWorkflowPath(workflowFilePath);

                // Nothing happens if the workflow path no longer resolves to an open designer.
                if (designer == null)
                {
                    return;
                }

                var searchContext = addActivityContext.Unwrap() as Contracts.Search.ActivitySearchContext;

                // With a selected activity, that activity is highlighted first and only the
                // analytics go to InsertActivity. Otherwise the unwrapped context is passed whole,
                // or null if it was not a search context.
                if (searchContext?.SelectedActivityIdRef != null)
                {
                    var activityHighlight = new Studio.Plugin.Workflow.Debugger.Navigation.Models.ActivityHighlight(null, searchContext.SelectedActivityIdRef);
                    designer.GetService<Debugger.Navigation.Services.IDesignerHighlightingService>().HighlightActivity(activityHighlight);
                    await designer.InsertActivity(activityClassName, searchContext?.Analytics);
                }
                else
                {
                    await designer.InsertActivity(activityClassName, searchContext);
                }
            });
        }

        private async void ConnectionSettingsService_ConnectionChanged(object sender, ConnectionStatusEventArgs e)
        {
            // Any status other than Connected counts as disconnected.
            _isOrchestratorConnected = e.Status == ConnectionStatus.Connected;
            OrchestratorConnectionChanged?.Invoke(this, _isOrchestratorConnected.Value);
        }

        /// <summary>
        /// Connected means that the current connection settings report data.
        /// </summary>
        private async Task<bool> IsOrchestratorConnected() => (await _connectionSettingsService.GetCurrentSettings()).HasData;
    }
}
