/*
 * Event data for a finished workflow run: the final instance state, any exception, output
 * arguments by name, and the faulted activity's id and workflow file.
 */
using System;
using System.Activities;
using System.Collections.Generic;

namespace UiPath.Models
{
    public class InvokeCompletedArgs : EventArgs
    {
        public ActivityInstanceState State { get; set; }
        public Exception Error { get; set; }
        public IDictionary<string, object> Output { get; set; }
        public Guid Token { get; set; }
        public string WorkflowFile { get; set; }
        public string ProcessName { get; set; }
        public string FaultedActivityId { get; set; }
        public string FaultedWorkflowFile { get; set; }
    }
}
