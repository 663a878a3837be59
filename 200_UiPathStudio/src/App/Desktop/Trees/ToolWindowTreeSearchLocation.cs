using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Interfaces;

namespace UiPath.Studio.App.Desktop.Trees
{
    /// <summary>
    /// A search location over the tree of a tool window: each node that the result function turns into a
    /// result (and that the uniqueness check lets through) is found, and running a result shows its node
    /// (its parents expanded, itself selected) and executes it, as a double click would.
    /// </summary>
    public abstract class ToolWindowTreeSearchLocation<TViewModel, TModel> : ISearchLocation where TViewModel : GenericTreeViewModel<TModel> where TModel : ITreeModel<TModel>
    {
        protected readonly TViewModel _treeViewModel;
        private readonly IList<string> _categories;
        private readonly Func<ITreeNodeViewModel<TModel>, SearchParameters, SearchResult> _getResult;
        private readonly Func<SearchResult, bool> _isResultUnique;
        private readonly ConcurrentDictionary<SearchResultId, ITreeNodeViewModel<TModel>> _nodesByResult = new ConcurrentDictionary<SearchResultId, ITreeNodeViewModel<TModel>>();

        protected ToolWindowTreeSearchLocation(TViewModel viewModel, IList<string> categories,
            Func<ITreeNodeViewModel<TModel>, SearchParameters, SearchResult> getResult, Func<SearchResult, bool> isResultUnique = null)
        {
            _treeViewModel = viewModel;
            _categories = categories ?? new List<string>();
            _getResult = getResult;
            _isResultUnique = isResultUnique;
        }

        /// <summary>The location's id, which its results name: the type's name unless a location says otherwise.</summary>
        public virtual string Id => GetType().Name;

        /// <summary>The kinds of results (search tags) this location gives.</summary>
        public IEnumerable<string> SupportedResultTags => _categories;

        public virtual Task GetSearchResults(SearchParameters searchParameters, NotifiableConcurrentQueue<SearchResult> results, CancellationToken ct)
        {
            results.AddRange(GetResults(searchParameters, GetAllNodes(), ct));
            return Task.CompletedTask;
        }

        async Task ISearchLocation.GetSearchResults(SearchParameters searchParameters, NotifiableConcurrentBag<SearchResult> results, CancellationToken ct)
        {
            var found = new NotifiableConcurrentQueue<SearchResult>();
            await GetSearchResults(searchParameters, found, ct);
            results.AddRange(found);
        }

        /// <summary>Executes the node of the result id, as <see cref="ExecuteResult(SearchResult, object)"/> does; false when the id is unknown.</summary>
        Task<bool> ISearchLocation.ExecuteResult(SearchResultId searchResultId, object context)
            => ExecuteResult(new SearchResult(searchResultId, null, null, new string[0], Id), context);

        public virtual Task<bool> ExecuteResult(SearchResult searchResult, object context)
        {
            var node = GetNode(searchResult?.Id);
            if (node == null)
            {
                return Task.FromResult(false);
            }

            for (var parent = node.Parent; parent != null; parent = parent.Parent)
            {
                parent.IsExpanded = true;
            }

            node.IsSelected = true;
            node.Execute();
            return Task.FromResult(true);
        }

        public virtual bool CanResolve(SearchResultId searchResultId) => searchResultId != null && _nodesByResult.ContainsKey(searchResultId);

        public virtual Task<bool> CanExecuteResult(SearchResult searchResult) => Task.FromResult(CanResolve(searchResult?.Id));

        /// <summary>The results for the nodes given and their children; each remembers the node it came from.</summary>
        protected virtual IEnumerable<SearchResult> GetResults(SearchParameters searchParameters, IEnumerable<ITreeNodeViewModel<TModel>> allNodes, CancellationToken ct)
        {
            var results = new List<SearchResult>();
            var pending = new Stack<ITreeNodeViewModel<TModel>>(allNodes ?? new ITreeNodeViewModel<TModel>[0]);
            while (pending.Count > 0 && !ct.IsCancellationRequested)
            {
                var node = pending.Pop();
                var result = _getResult(node, searchParameters);
                if (result != null && (_isResultUnique == null || _isResultUnique(result)))
                {
                    _nodesByResult[result.Id] = node;
                    results.Add(result);
                }

                foreach (var child in node.Children ?? new ITreeNodeViewModel<TModel>[0])
                {
                    pending.Push(child);
                }
            }

            return results;
        }

        protected ITreeNodeViewModel<TModel> GetNode(SearchResultId searchResultId) =>
            searchResultId != null && _nodesByResult.TryGetValue(searchResultId, out var node) ? node : null;

        private IEnumerable<ITreeNodeViewModel<TModel>> GetAllNodes() => _treeViewModel.TreeItems;
    }
}
