using System;

namespace UiPath.Studio.Plugin.Workflow.FindReferences.Models
{
    /// <summary>
    /// A variable whose references are searched for.
    /// </summary>
    [Serializable]
    public class SearchableVariableModel : WorkflowSearchableItem
    {
    }
}
