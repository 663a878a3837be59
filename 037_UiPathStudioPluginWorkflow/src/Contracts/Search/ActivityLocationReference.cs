using System;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Search
{
    /// <summary>
    /// A place in a workflow to insert an activity at, given by reference to what is there.
    /// </summary>
    [Serializable]
    public class ActivityLocationReference
    {
    }
}
