/*
 * Serializable workflow location that also carries the activity's type name.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.Studio.Plugin.Workflow.Shared.Debugger.Common.Models
{
    [Serializable]
    public class WorkflowLocationDetails : WorkflowLocation
    {
        public string ActivityTypeName { get; set; }
    }
}
