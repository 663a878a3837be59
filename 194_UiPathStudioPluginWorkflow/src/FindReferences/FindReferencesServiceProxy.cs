/*
 * Runs Find References searches for activities, arguments and variables and hands the results to a
 * UI core for display. Each public Find method wraps a resolver query into a function of a
 * cancellation token and passes it to FindReferences, which schedules the UI core's
 * ExecuteQueryAndDisplayResults on the dispatcher and keeps the returned task. The query functions
 * await the resolver, turn workflow paths into project-root-relative form, sort the groups and
 * package them with the navigator in DisplayReferenceResultsArgs. When the inner service connects,
 * the proxy registers itself with it if that service supports the duplex interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.FindReferences.Interfaces;
using UiPath.Studio.Plugin.Workflow.FindReferences.Models;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.FindReferences;
using UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.DataBaseServer.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Models;
using ActivityModel = UiPath.Studio.Plugin.Workflow.FindReferences.Models.ActivityModel;
using SearchableArgumentModel = UiPath.Studio.Plugin.Workflow.FindReferences.Models.SearchableArgumentModel;
using SearchableVariableModel = UiPath.Studio.Plugin.Workflow.FindReferences.Models.SearchableVariableModel;

namespace UiPath.Studio.Plugin.Workflow.FindReferences
{
    public class FindReferencesServiceProxy : MarshalByRefServiceProxyBase<IFindReferencesService>, IFindReferencesServiceProxy
    {
        private readonly IDataBaseQueryService _dataBaseQueryService;
        private readonly IDispatcherService _dispatcherService;
        private readonly IFindReferenceUiServiceCore _findReferenceUiServiceCore;
        private readonly IProjectService _projectService;
        private readonly IActivityReferenceNavigator _referenceNavigator;
        private readonly IReferencesResolverService _referencesResolverService;

        /// <summary>
        /// Starts as a completed task so code that awaits it before any search returns at once;
        /// each FindReferences call overwrites it, so only the latest search is tracked.
        /// </summary>
        internal Task CurrentFindTask { get; private set; } = Task.FromResult(true);

        public FindReferencesServiceProxy(
            IAppDomainController appDomainController,
            IReferencesResolverService referencesResolverService,
            IFindReferenceUiServiceCore findReferenceUiServiceCore,
            IActivityReferenceNavigator referenceNavigator,
            IDataBaseQueryService dataBaseQueryService,
            IProjectService projectService,
            IDispatcherService dispatcherService)
            : base(appDomainController)
        {
            _referencesResolverService = referencesResolverService;
            _findReferenceUiServiceCore = findReferenceUiServiceCore;
            _referenceNavigator = referenceNavigator;
            _dataBaseQueryService = dataBaseQueryService;
            _projectService = projectService;
            _dispatcherService = dispatcherService;
        }

        /// <summary>
        /// The Find methods below do not consult this flag themselves.
        /// </summary>
        public bool IsAvailable => _dataBaseQueryService.IsAvailble;

        public void FindActivityReferences(ActivityModel model)
        {
            FindReferences(ct => GetActivityReferencesResults(model, ct));
        }

        public void FindArgumentReferences(SearchableArgumentModel model)
        {
            FindReferences(ct => GetArgumentReferencesResults(model, ct));
        }

        public void FindReferences(Func<CancellationToken, Task<DisplayReferenceResultsArgs>> find)
        {
            // The cancellation token is supplied by the UI core when it runs the query, not
            // created here.
            CurrentFindTask = _dispatcherService.InvokeAsync(() =>
                _findReferenceUiServiceCore
                            .ExecuteQueryAndDisplayResults(ct => find.Invoke(ct)));
        }

        public void FindVariableReferences(SearchableVariableModel model)
        {
            FindReferences(ct => GetVariableReferencesResults(model, ct));
        }

        /// <summary>
        /// The as-cast makes connection optional: an inner service without the duplex interface is
        /// skipped without error.
        /// </summary>
        protected override void OnAfterConnectToInnerService()
        {
            (InnerService as IDuplexService<IFindReferencesServiceProxy>)?.Connect(this);
            base.OnAfterConnectToInnerService();
        }

        /// <summary>
        /// Description is the workflow path relative to the project, followed by " &gt; " and the
        /// model's description when that is non-empty; for example a relative path R with
        /// description "Sequence" gives "R &gt; Sequence".
        /// </summary>
        private DisplayReferenceResultsArgs CreateDisplayArgs<T>(T model, IDictionary<string, IReadOnlyCollection<IVariableReferenceResult>> results, string projectDir) where T : WorkflowSearchableItem
        {
            var requestInfo = new ReferenceRequestInfo<T>(model)
            {
                Name = model.Name,
                Description = PathUtils.BuildRootRelativePath(model.WorkflowPath, projectDir)
            };

            if (!string.IsNullOrEmpty(model.Description))
            {
                requestInfo.Description += " > " + model.Description;
            }

            // Each dictionary entry, keyed by a file path, becomes one group named by its
            // project-relative path, and the groups are sorted by name.
            var groupResults = results.Select(
                    group => new GroupReferenceResults(
                        PathUtils.BuildRootRelativePath(group.Key, projectDir),
                        group.Value))
                .OrderBy(g => g.GroupName)
                .ToList();

            return new DisplayReferenceResultsArgs { Navigator = _referenceNavigator, RequestInfo = requestInfo, Results = groupResults };
        }

        /// <summary>
        /// Activities are looked up by ClassName and do not go through CreateDisplayArgs: the
        /// description is built from model.Name treated as a path, with no " &gt; " suffix.
        /// </summary>
        private async Task<DisplayReferenceResultsArgs> GetActivityReferencesResults(ActivityModel model, CancellationToken ct)
        {
            var results = await _referencesResolverService.FindActivityReferencesAsync(model.ClassName, ct);

            // The project directory is read after the await, so it reflects the project current
            // when the query finishes.
            var projectDir = _projectService.CurrentProject.Directory;
            var requestInfo = new ReferenceRequestInfo<ActivityModel>(model)
            {
                Name = model.Name,
                Description = PathUtils.BuildRootRelativePath(model.Name, projectDir)
            };

            var groupResults = results.Select(
                    group => new GroupReferenceResults(
                        PathUtils.BuildRootRelativePath(group.Key, projectDir),
                        group.Value))
                .OrderBy(g => g.GroupName)
                .ToList();

            return new DisplayReferenceResultsArgs { Navigator = _referenceNavigator, RequestInfo = requestInfo, Results = groupResults };
        }

        private async Task<DisplayReferenceResultsArgs> GetArgumentReferencesResults(SearchableArgumentModel model, CancellationToken ct)
        {
            // The token is passed to the resolver, so cancelling stops the search there.
            var results = await _referencesResolverService.FindArgumentReferencesAsync(model, ct);

            var projectDir = _projectService.CurrentProject.Directory;

            return CreateDisplayArgs(model, results, projectDir);
        }

        private async Task<DisplayReferenceResultsArgs> GetVariableReferencesResults(SearchableVariableModel model, CancellationToken ct)
        {
            // Same flow as arguments: resolve, then format through CreateDisplayArgs with the
            // current project directory.
            var results = await _referencesResolverService.FindVariableReferencesAsync(model, ct);
            var projectDir = _projectService.CurrentProject.Directory;

            return CreateDisplayArgs(model, results, projectDir);
        }
    }
}
