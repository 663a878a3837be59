/*
 * Serializable data carried with an activity search: a flag for whether the activity is new, a
 * container reference with an insert index, and parameters holding a data id, data text and the
 * activity type to match.
 */
using System;
using UiPath.Studio.Contracts.Search;

namespace UiPath.Studio.Plugin.Workflow.Shared.Search
{
    [Serializable]
    public class ActivityLocation
    {
        public string ContainerIdRef { get; set; }

        public int InsertIndex { get; set; }
    }

    [Serializable]
    public class ActivityParameters
    {
        public string DataId { get; set; }

        public string Data { get; set; }

        /// <summary>The assembly-qualified name of the type that the activities searched for must be of.</summary>
        public string ActivityType { get; set; }
    }

    [Serializable]
    public class ActivitySearchContext : ISearchContext
    {
        public bool IsNew { get; set; }

        public ActivityLocation Location { get; set; }

        public ActivityParameters Parameters { get; set; }
    }
}
