namespace UiPath.Studio.Plugin.Workflow.Search.TypeCache.Models;

/// <summary>What made the activities panel add a discovered activity (recorded with the result).</summary>
public enum AddActivityTrigger
{
    DoubleClick,
    UnrecognizedActivityClick,
    /// <summary>Picked from the results of an activity search.</summary>
    Search
}
