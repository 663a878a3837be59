using System;

namespace UiPath.Studio.Plugin.Workflow.FindReferences.Models
{
    /// <summary>
    /// An item of a workflow whose references are searched for: its name, the workflow that
    /// declares it, and an optional description shown after the workflow in the results header.
    /// Sent from the designer's domain to the studio's, so it is serializable.
    /// </summary>
    [Serializable]
    public abstract class WorkflowSearchableItem
    {
        public string Name { get; set; }

        public string WorkflowPath { get; set; }

        public string Description { get; set; }
    }
}
