using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer
{
    /// <summary>
    /// What the analyzer reports to in the project process of an interactive profile.
    /// </summary>
    public class WorkflowAnalyzerCallback : IStudioAnalyzerCallback, IWorkflowAnalyzerCallback
    {
    }
}
