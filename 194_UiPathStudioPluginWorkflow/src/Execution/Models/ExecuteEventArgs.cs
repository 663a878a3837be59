/*
 * Event data carrying an optional pause location. HasPauseContext is true only when both the
 * workflow id and the activity id are non-empty.
 */
using System;

using UiPath.Studio.Plugin.Workflow.Common.Models;

namespace UiPath.Studio.Plugin.Workflow.Execution.Models
{
    [Serializable]
    public class ExecuteEventArgs : EventArgs
    {
        public DesignerContext PauseContext { get; set; }

        public bool HasPauseContext => !string.IsNullOrEmpty(PauseContext?.WorkflowId) && !string.IsNullOrEmpty(PauseContext?.ActivityId);
    }
}
