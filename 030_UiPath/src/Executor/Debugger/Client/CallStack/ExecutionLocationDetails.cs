namespace UiPath.Executor.Debugger.Client.CallStack.Models
{
    /// <summary>One frame of the executor's call stack: an activity of a workflow file.</summary>
    public class ExecutionLocationDetails
    {
        public string WorkflowFilePath { get; set; }
        public string ActivityId { get; set; }
        public string DisplayName { get; set; }
    }
}
