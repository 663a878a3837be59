using System;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// An open workflow (or code file) changed: its id and whether it now has unsaved changes. It crosses
    /// the designer's application domain, so it is serializable.
    /// </summary>
    [Serializable]
    public class WorkflowEventArgs : EventArgs
    {
        public string WorkflowId { get; set; }

        public bool IsDirty { get; set; }
    }
}
