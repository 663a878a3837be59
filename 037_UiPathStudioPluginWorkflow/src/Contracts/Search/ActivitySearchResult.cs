using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Search;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Search
{
    /// <summary>
    /// A search result that names an activity to add: its id carries the activity's type, the
    /// priority orders it among the other activity results, and the analytics say where it came
    /// from when it is added.
    /// </summary>
    public class ActivitySearchResult : SearchResult
    {
        public ActivitySearchResult(
            SearchResultId id,
            string name,
            string description,
            IEnumerable<string> tags,
            string locationId,
            double relevance,
            string scopeActivityFullName = null,
            ActivityAnalytics analytics = null)
            : base(id, name, description, tags?.ToArray(), locationId, relevance)
        {
            ScopeActivityFullName = scopeActivityFullName;
            Analytics = analytics;
        }

        /// <summary>The scope activity that the activity is added in; null for none.</summary>
        public string ScopeActivityFullName { get; }

        public ActivitySearchResultPriority Priority { get; set; }

        public ActivityAnalytics Analytics { get; set; }

        public ActivitySearchResultId ActivitySearchResultId => Id as ActivitySearchResultId;

        /// <summary>What tells this activity apart from the other results (its type).</summary>
        public virtual ActivitySearchInfo CreateSearchInfo()
            => new ActivitySearchInfo(ActivitySearchResultId?.ActivityTypeName, ActivitySearchResultId?.ActivityAssemblyQualifiedName);
    }
}
