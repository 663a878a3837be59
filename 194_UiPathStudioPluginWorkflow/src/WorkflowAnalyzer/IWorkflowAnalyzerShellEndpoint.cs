using System.Threading.Tasks;
using UiPath.Analyzer.Shared.Args;
using UiPath.Studio.Analyzer.WorkflowAnalyzer.Proxy;

namespace UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer
{
    /// <summary>
    /// The shell's side of the analyzer endpoint: the project process's analyzer service
    /// (WorkflowAnalyzerService) calls it back when an analysis job completes and when the analyzer
    /// process ends, and asks it for the rule filters that the governance policy sets. The shell
    /// hands it in at the handshake.
    /// </summary>
    public interface IWorkflowAnalyzerShellEndpoint
    {
        /// <summary>The rules that the governance policy enables and disables, read when the analyzer starts and when the policy changes.</summary>
        Task<RuleFilters> GetGovernanceRulesConfig();

        Task OnJobCompleted(WorkItem item);

        Task OnAnalyzerTerminated();
    }
}
