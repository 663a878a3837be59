using System;
using System.Threading.Tasks;
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Args;
using UiPath.Analyzer.Shared.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer
{
    /// <summary>
    /// What the analyzer reports to in the project process of an interactive profile: a finished job
    /// and the end of the analyzer's process are raised to the workflow analyzer service.
    /// </summary>
    public class WorkflowAnalyzerCallback : IStudioAnalyzerCallback, IWorkflowAnalyzerCallback
    {
        public event EventHandler<WorkItem> JobCompletedHandler;

        public event EventHandler OnProcessTerminated;

        public Task JobCompleted(WorkItem item)
        {
            JobCompletedHandler?.Invoke(this, item);
            return Task.CompletedTask;
        }

        public void HandleProcessTerminated() => OnProcessTerminated?.Invoke(this, EventArgs.Empty);
    }
}
