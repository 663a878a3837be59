using UiPath.Studio.Contracts.Governance;

namespace UiPath.Studio.Plugin.Workflow.Shared.Governance;

/// <summary>
/// The governed workflow setting that publishing reads: whether the analyzer runs before a publish.
/// </summary>
public interface IPublishWorkflowGovernanceService
{
    IGovernedValue<bool> AnalyzeOnPublish { get; }
}
