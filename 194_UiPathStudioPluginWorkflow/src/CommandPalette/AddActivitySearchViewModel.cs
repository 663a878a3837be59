/*
 * Turns batches of search results tagged "Activity" into result view models and keeps one sorted
 * list for the add-activity search box. Each batch passed to PopulateResults is checked against
 * the current query's queue and wrapped with an icon resolver. Entries whose activity type is
 * already collected are filtered out, unless they replace a lower-priority entry of that type. The
 * rest are merged into the accumulated _newResults list, and SearchResults is rebuilt from it
 * under a lock. FinishSearch rebuilds the list once more on the dispatcher, then assigns shortcuts
 * and selects the first result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.CommandPalette;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Contracts.Search;
using UiPath.Studio.Plugin.Workflow.Search;

namespace UiPath.Studio.Plugin.Workflow.CommandPalette
{
    /// <summary>
    ///     View model for the search control for searching activities to add in the designer
    /// </summary>
    public sealed class AddActivitySearchViewModel : ExSearchViewModelBase
    {
        private readonly object _syncObject = new object();
        public AddActivitySearchViewModel(ISearchService searchService, IGlobalSyncService syncService, IDispatcherService dispatcherService, ISearchResultIconService searchResultIconService)
            : base(searchService, syncService, dispatcherService, searchResultIconService)
        {
        }

        protected override IEnumerable<string> SearchTags => new[] { "Activity" };
        public override string SearchWatermarkHint => LocalizationResources.strings.AddActivitySearchControl_WatermarkHint;
        protected override string SearchSourceName => nameof(AddActivitySearchViewModel);

        protected override async Task PopulateResults(NotifiableConcurrentQueue<SearchResult> sender, IEnumerable<SearchResult> results)
        {
            // Batches from any queue other than the current search's are dropped, so late results
            // of a superseded query never mix into the list.
            if (!ReferenceEquals(sender, _currentResults))
                return;

            if (!results.Any())
                return;

            var viewModels = new List<SearchResultViewModel>();
            foreach (var r in results)
            {
                // Each result gets an icon resolver looked up by its own Id.
                viewModels.Add(new SearchResultViewModel(r, _searchResultIconService.GetResolver(r.Id), _dispatcherService));
            }

            // _syncObject serializes every read and change of _newResults and SearchResults
            // between overlapping calls.
            lock (_syncObject)
            {
                // Duplicates are new view models whose ActivityTypeName equals that of an entry
                // already in _newResults; the query is deferred and runs only when enumerated.
                var duplicates = GetDuplicates(viewModels);
                // For each duplicate, Remove is asked to drop collected entries of the same type
                // with lower priority, and the duplicate is kept here only when that call returns
                // true; this also runs lazily, when without_duplicates is enumerated below.
                var override_duplicates = RemoveDuplicates(duplicates);
                var remaining_duplicates = duplicates.Except(override_duplicates);
                // The batch minus the duplicates that replaced nothing, so a type already
                // collected at equal or higher priority is not added again.
                var without_duplicates = viewModels.Except(remaining_duplicates);
                // Without_duplicates comes from Except and is never null, so this returns when
                // nothing is left to add and skips the rebuild.
                if (!without_duplicates?.Any() ?? false)
                    return;
                _newResults.AddRange(without_duplicates);

                SearchResults.Clear();
                // Sorted by priority descending, with non-activity results counted as
                // DefaultActivity, then by relevance; two entries of equal priority with relevance
                // 0.9 and 0.4 come out in that order.
                SearchResults.AddRange(_newResults
                    .OrderByDescending(r => (r.Result as ActivitySearchResult)?.Priority ?? ActivitySearchResultPriority.DefaultActivity)
                    .ThenByDescending(r => r.Result.Relevance));

                this.OnPropertyChanged(nameof(HasResults));
            }
        }

        protected override void FinishSearch()
        {
            // Runs on the dispatcher at Normal priority; shortcuts and first-result selection
            // follow the rebuild because both depend on the final order.
            _dispatcherService.Invoke(() =>
            {
                SearchResults.Clear();
                SearchResults.AddRange(_newResults
                    .OrderByDescending(r => (r.Result as ActivitySearchResult)?.Priority ?? ActivitySearchResultPriority.DefaultActivity)
                    .ThenByDescending(r => r.Result.Relevance));
                SetShortcuts();
                SelectFirstResult();
            },
            DispatcherPriority.Normal);
        }

        /// <summary>
        /// Compares activity type names across the new batch and everything collected so far for
        /// this search.
        /// </summary>
        private IEnumerable<SearchResultViewModel> GetDuplicates(IEnumerable<SearchResultViewModel> newResults)
        {
            return newResults.Where(r =>
                            _newResults.Any(sr =>
                                ((sr.Result.Id as ActivitySearchResultId).ActivityTypeName == (r.Result.Id as ActivitySearchResultId).ActivityTypeName)));
        }

        /// <summary>
        /// Returns the duplicates for which at least one lower-priority collected entry of the same
        /// type was removed.
        /// </summary>
        private IEnumerable<SearchResultViewModel> RemoveDuplicates(IEnumerable<SearchResultViewModel> duplicates)
        {
            return duplicates.Where(d => _newResults.Remove(r =>
                                    (((d.Result as ActivitySearchResult).Priority > (r.Result as ActivitySearchResult).Priority) &&
                                    ((d.Result.Id as ActivitySearchResultId).ActivityTypeName == (r.Result.Id as ActivitySearchResultId).ActivityTypeName))));
        }
    }
}
