using System;

namespace UiPath.Studio.Plugin.Workflow.FindReferences.Models
{
    /// <summary>
    /// An argument whose references are searched for.
    /// </summary>
    [Serializable]
    public class SearchableArgumentModel : WorkflowSearchableItem
    {
    }
}
