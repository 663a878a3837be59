using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.App.Collections;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop.MVVM;

namespace UiPath.Studio.App.Desktop.CommandPalette
{
    /// <summary>The icons of search results: the resolver of the location that found a result.</summary>
    public interface ISearchResultIconService
    {
        /// <summary>The resolver of the result's location; null when no location gives its icon.</summary>
        ISearchResultIconResolver GetResolver(SearchResultId searchResultId);
    }

    /// <summary>Keeps the studio's views of the open project in step while a search runs over them (the host's).</summary>
    public interface IGlobalSyncService
    {
    }

    /// <summary>A search result as the command palette lists it.</summary>
    public class SearchResultViewModel : NotifyPropertyChangedImpl
    {
        private bool _isSelected;
        private string _shortcut;

        public SearchResultViewModel(SearchResult result, ISearchResultIconResolver iconResolver, IDispatcherService dispatcherService)
        {
            Result = result;
            IconResolver = iconResolver;
            DispatcherService = dispatcherService;
        }

        public SearchResult Result { get; }

        public ISearchResultIconResolver IconResolver { get; }

        protected IDispatcherService DispatcherService { get; }

        public string Name => Result?.Name;

        public string Description => Result?.Description;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetIfChanged(value, ref _isSelected);
        }

        /// <summary>The key gesture that runs the result ("Ctrl+1" ...), for the first results.</summary>
        public string Shortcut
        {
            get => _shortcut;
            set => SetIfChanged(value, ref _shortcut);
        }
    }

    /// <summary>
    /// A command palette page over the studio's search: a search asks the locations of the page's tags, hands each
    /// batch of results that arrives to <see cref="PopulateResults"/>, and ends with <see cref="FinishSearch"/>. A new
    /// search cancels the one before; batches of an older search are told apart by their queue.
    /// </summary>
    public abstract class ExSearchViewModelBase : NotifyPropertyChangedImpl
    {
        private const int ShortcutCount = 9;

        private readonly ISearchService _searchService;
        protected readonly IGlobalSyncService _syncService;
        protected readonly IDispatcherService _dispatcherService;
        protected readonly ISearchResultIconService _searchResultIconService;
        protected readonly List<SearchResultViewModel> _newResults = new List<SearchResultViewModel>();
        protected NotifiableConcurrentQueue<SearchResult> _currentResults;
        private CancellationTokenSource _searchCancellation;

        protected ExSearchViewModelBase(ISearchService searchService, IGlobalSyncService syncService, IDispatcherService dispatcherService, ISearchResultIconService searchResultIconService)
        {
            _searchService = searchService;
            _syncService = syncService;
            _dispatcherService = dispatcherService;
            _searchResultIconService = searchResultIconService;
        }

        public ExtendedObservableCollection<SearchResultViewModel> SearchResults { get; } = new ExtendedObservableCollection<SearchResultViewModel>();

        public bool HasResults => SearchResults.Count > 0;

        /// <summary>The hint shown in the empty search box.</summary>
        public abstract string SearchWatermarkHint { get; }

        /// <summary>The kinds of results the page lists.</summary>
        protected abstract IEnumerable<string> SearchTags { get; }

        /// <summary>The page's name, as its searches are reported.</summary>
        protected abstract string SearchSourceName { get; }

        /// <summary>Adds a batch of results of the search whose queue is <paramref name="sender"/>.</summary>
        protected abstract Task PopulateResults(NotifiableConcurrentQueue<SearchResult> sender, IEnumerable<SearchResult> results);

        /// <summary>Runs when every location has answered.</summary>
        protected virtual void FinishSearch()
        {
            SetShortcuts();
            SelectFirstResult();
        }

        public async Task SearchAsync(string searchText)
        {
            _searchCancellation?.Cancel();
            var cancellation = _searchCancellation = new CancellationTokenSource();
            var queue = new NotifiableConcurrentQueue<SearchResult>();
            _currentResults = queue;
            _newResults.Clear();
            SearchResults.Clear();
            OnPropertyChanged(nameof(HasResults));
            if (string.IsNullOrWhiteSpace(searchText))
            {
                return;
            }

            queue.ItemsAdded += (sender, items) => _dispatcherService.InvokeAsync(() => { _ = PopulateResults(queue, items); });
            var found = new NotifiableConcurrentBag<SearchResult>();
            found.ItemsAdded += (sender, items) => queue.AddRange(items);
            try
            {
                await _searchService.Search(new SearchParameters { SearchString = searchText, SearchTags = SearchTags.ToArray() }, found, cancellation.Token);
            }
            catch (OperationCanceledException)
            {
                return;
            }

            if (!cancellation.IsCancellationRequested && ReferenceEquals(queue, _currentResults))
            {
                FinishSearch();
            }
        }

        /// <summary>Gives the first results their key gestures (Ctrl+1 to Ctrl+9), and the others none.</summary>
        protected void SetShortcuts()
        {
            for (var i = 0; i < SearchResults.Count; i++)
            {
                SearchResults[i].Shortcut = i < ShortcutCount ? $"Ctrl+{i + 1}" : null;
            }
        }

        /// <summary>Selects the first result (and no other).</summary>
        protected void SelectFirstResult()
        {
            for (var i = 0; i < SearchResults.Count; i++)
            {
                SearchResults[i].IsSelected = i == 0;
            }

            OnPropertyChanged(nameof(HasResults));
        }
    }
}
