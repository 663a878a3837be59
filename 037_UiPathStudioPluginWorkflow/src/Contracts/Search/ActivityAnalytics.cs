using System;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache.Models;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Search
{
    /// <summary>
    /// Where an added activity was found and what added it, for the usage analytics.
    /// </summary>
    [Serializable]
    public class ActivityAnalytics
    {
        public ActivitySource Source { get; set; }

        public AddActivityTrigger Trigger { get; set; }
    }

    public enum ActivitySource
    {
        /// <summary>The activity comes from a package of the catalogue that is not installed yet.</summary>
        Registry
    }
}
