/*
 * Serializable debugger bookmark: a workflow location with an enabled flag.
 */
using System;
using UiPath.Studio.Plugin.Workflow.Shared.Debugger.Common.Models;

namespace UiPath.Studio.Plugin.Workflow.Shared.Debugger.Bookmarks.Models
{
    [Serializable]
    public class WorkflowBookmark : WorkflowLocation
    {
        public bool IsEnabled { get; set; }
    }
}
