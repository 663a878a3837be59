/*
 * Defines priority levels for activity search results and identifies a result by its type name and
 * assembly-qualified name.
 */
namespace UiPath.Studio.Plugin.Workflow.Search
{
    /// <summary>
    /// Values run from 3 for ExactMatch down to 0 for Discovered, so a descending sort by value
    /// puts ExactMatch first.
    /// </summary>
    public enum ActivitySearchResultPriority
    {
        ExactMatch = 3,
        RecommendedActivity = 2,
        DefaultActivity = 1,
        Discovered = 0
    }

    public interface IActivitySearchResultId
    {
        string ActivityTypeName { get; set; }

        string ActivityAssemblyQualifiedName { get; set; }
    }
}
