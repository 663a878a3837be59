using System;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Search
{
    /// <summary>
    /// The place an activity found by a search is added at (see the shared search context it
    /// extends), with where the activity was found, for the usage analytics.
    /// </summary>
    [Serializable]
    public class ActivitySearchContext : Shared.Search.ActivitySearchContext
    {
        public ActivityAnalytics Analytics { get; set; }

        /// <summary>The id reference of the activity selected when the search started; the new one is added next to it.</summary>
        public string SelectedActivityIdRef { get; set; }
    }
}
