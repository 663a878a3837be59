using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts
{
    /// <summary>What identifies a search result within the location that found it.</summary>
    [Serializable]
    public class SearchResultId
    {
        public string Id { get; set; }
    }

    /// <summary>
    /// A result of a search: what it is, its text and description, its kinds (tags), the location
    /// that found it (which runs it), and how well it matched.
    /// </summary>
    public class SearchResult
    {
        public SearchResult(SearchResultId id, string name, string description, string[] tags, string locationId, double weight = 0)
        {
            Id = id;
            Name = name;
            Description = description;
            Tags = tags ?? new string[0];
            LocationId = locationId;
            Weight = weight;
        }

        public SearchResultId Id { get; }

        public string Name { get; }

        public string Description { get; set; }

        public string[] Tags { get; }

        public string LocationId { get; set; }

        public double Weight { get; }

        /// <summary>How well the result matches the search (its weight).</summary>
        public double Relevance => Weight;

        /// <summary>The results grouped under this one (such as a group's common scenarios); null for none.</summary>
        public SearchResult[] Children { get; set; }
    }

    /// <summary>What is searched for, and the kinds of results wanted (none: every kind).</summary>
    public class SearchParameters
    {
        public string SearchString { get; set; }

        public string[] SearchTags { get; set; } = new string[0];

        /// <summary>How the fuzzy match compares the search text with a result's words.</summary>
        public SearchOptions SearchOptions { get; set; }

        /// <summary>What the search was started from (such as the activity that a search adds after); null for none.</summary>
        public object SearchResultContext { get; set; }
    }

    /// <summary>A place that search looks in (activities, the open workflows, ...); it runs its own results.</summary>
    /// <summary>How a fuzzy search compares the text with the words searched.</summary>
    public enum SearchOptions
    {
        /// <summary>A word matches when any of its n-grams matches the text.</summary>
        MatchAnyNGram,

        /// <summary>A text that holds the search text (case aside) matches fully.</summary>
        SearchIsContains,

        /// <summary>Only the main texts of a result are compared (not its description).</summary>
        DescriptionNotSupported,

        /// <summary>No option: a word matches as for <see cref="MatchAnyNGram"/>.</summary>
        NoSearchOptions
    }

    /// <summary>A search location that can give the icons of the results it finds.</summary>
    public interface ISearchResultIconResolver
    {
        bool CanResolve(SearchResult searchResult);
    }

    public interface ISearchLocation
    {
        string Id { get; }

        IEnumerable<string> SupportedResultTags { get; }

        Task GetSearchResults(SearchParameters searchParameters, NotifiableConcurrentBag<SearchResult> results, CancellationToken ct);

        Task<bool> ExecuteResult(SearchResultId searchResultId, object context);
    }

    /// <summary>The studio's search: it asks every location that offers the kinds wanted.</summary>
    public interface ISearchService
    {
        void AddLocation<TLocation>(TLocation location) where TLocation : ISearchLocation;

        void RemoveLocation<TLocation>(TLocation location) where TLocation : ISearchLocation;

        Task Search(SearchParameters searchParameters, NotifiableConcurrentBag<SearchResult> results, CancellationToken ct);

        IEnumerable<ISearchLocation> GetSearchLocations();

        Task<bool> ExecuteResult(SearchResult searchResult, object context = null);
    }
}
