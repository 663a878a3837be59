using System.Diagnostics;

namespace UiPath.WorkflowProcessor.CommandLine.Common
{
    /// <summary>
    /// Writes the trace of a workflow processor tool to the standard error, so that the standard
    /// output keeps only the tool's own messages.
    /// </summary>
    public class WorkflowProcessorConsoleTraceListener : ConsoleTraceListener
    {
        public WorkflowProcessorConsoleTraceListener()
            : base(useErrorStream: true)
        {
        }
    }
}
