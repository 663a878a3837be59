/*
 * Implements a search location by driving the remote search location service through its awaitable
 * jobs. On connect it subscribes to the service's ResultsReceived event. Each batch that event
 * delivers is added to the bag passed to the latest GetSearchResults call, so a caller sees
 * results as they stream in. Activity icons are looked up through the activity query proxy by the
 * activity type name carried in each result's id.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Search;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class ActivitiesSearchLocationServiceProxy : MarshalByRefServiceProxyBase<IActivitiesSearchLocationService>, ISearchLocation, ISearchResultIconResolver
    {
        private readonly IActivityQueryServiceProxy _activityIconServiceProxy;
        /// <summary>
        /// Replaced by each GetSearchResults call, so incoming batches always go into the most
        /// recent caller's bag.
        /// </summary>
        private NotifiableConcurrentBag<SearchResult> _currentResults;

        /// <summary>
        /// This location only handles results tagged "Activity".
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> SupportedResultTags => new[] { "Activity" };

        public ActivitiesSearchLocationServiceProxy(IAppDomainController controller, IActivityQueryServiceProxy activityIconServiceProxy) : base(controller)
        {
            _activityIconServiceProxy = activityIconServiceProxy;
        }

        public string Id => InnerService.Id;

        public async Task<bool> ExecuteResult(SearchResultId searchResultId, object context)
        {
            // Both the job and its awaitable are disposed once the remote result has been awaited.
            using (var job = InnerService.ExecuteResult(searchResultId, context))
            using (var awaitable = job.AsAwaitable())
            {
                return await awaitable;
            }
        }

        public async Task GetSearchResults(SearchParameters searchParameters, NotifiableConcurrentBag<SearchResult> results, CancellationToken ct)
        {
            // This must be set before the job starts, because batches can be raised while the
            // remote search runs and need a bag to land in.
            _currentResults = results;

            using (var job = InnerService.GetSearchResults(searchParameters))
            using (var awaitable = job.AsAwaitable())
            using (ct.Register(() => job.Cancel()))
            {
                await awaitable;
            }
        }

        private void InnerService_ResultsReceived(object sender, SearchResult[] e)
        {
            // Runs once for each batch the remote service raises.
            _currentResults.AddRange(e);
        }

        public DrawingImage GetIcon(SearchResult searchResult)
        {
            // The result id must carry an activity type name, which is passed on to look up the
            // icon.
            return _activityIconServiceProxy.GetIcon((searchResult.Id as IActivitySearchResultId).ActivityTypeName);
        }

        protected override void OnAfterConnectToInnerService()
        {
            // The base connect runs first so that InnerService is available for the subscription.
            // On disconnect the order is reversed: the base runs first, then the handler is
            // removed.
            base.OnAfterConnectToInnerService();

            InnerService.ResultsReceived += InnerService_ResultsReceived;
        }

        protected override void OnBeforeDisconnectFromInnerService()
        {
            base.OnBeforeDisconnectFromInnerService();

            InnerService.ResultsReceived -= InnerService_ResultsReceived;
        }

        public bool CanResolve(SearchResult searchResult)
        {
            return InnerService.CanResolve(searchResult);
        }
    }
}
