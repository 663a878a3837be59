using System;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// The data ids that an activity type works with (the activity loader records them to tell
    /// whether compatible activities are loaded).
    /// </summary>
    public interface IActivitiesByDataIdProvider
    {
        List<string> GetActivityDataIds(Type activityType);
    }

    /// <summary>
    /// The other names under which an activity type is found in search.
    /// </summary>
    public interface IActivitySynonymLoader
    {
        List<string> GetActivitySynonyms(Type activityType);
    }
}
