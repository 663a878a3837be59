using UiPath.Project;
using UiPath.Studio.Contracts.Governance;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Plugin.Workflow.Settings.Models;

namespace UiPath.Studio.Plugin.Workflow.Shared.Governance;

/// <summary>
/// The workflow settings that a governance policy can set or lock: each value says whether the
/// user may edit it, and falls back to the user's own setting when the policy does not govern it.
/// A value that the loaded policy version cannot govern at all is null.
/// </summary>
public interface IWorkflowGovernanceService : IPublishWorkflowGovernanceService
{
    IGovernedValue<bool> DockedAnnotations { get; }

    IGovernedValue<bool> IsCollapsedViewSlim { get; }

    IGovernedValue<ExpressionLanguage> DefaultProjectLanguage { get; }

    IGovernedValue<bool> AnalyzeOnPublish { get; }

    IGovernedValue<bool> AnalyzeOnRun { get; }

    IGovernedValue<bool> AnalyzeOnPush { get; }

    IGovernedValue<bool> ExportAnalyzerResults { get; }

    IGovernedValue<ProjectAnalysisScope> AnalysisScope { get; }

    IGovernedValue<bool> ModernBehavior { get; }

    IGovernedValue<bool> ObjectRepositoryEnforced { get; }

    IGovernedValue<string> WorkflowAnalyzerRulesPath { get; }

    IGovernedValue<string> DefaultProjectFolder { get; }

    IGovernedValue<string> DefaultProcessPublishUrl { get; }

    IGovernedValue<string> DefaultLibraryPublishUrl { get; }

    IGovernedValue<string> DefaultTemplatePublishUrl { get; }

    IGovernedValue<bool> EnableDiscoveredActivities { get; }

    IGovernedValue<bool> UseConnectionService { get; }

    IGovernedValue<bool> ShowDataManagerOnly { get; }

    IGovernedValue<bool> ShowPropertiesInline { get; }

    IGovernedValue<bool> SaveToCloudByDefault { get; }

    IGovernedValue<bool> EnableGenerativeAi { get; }

    /// <summary>Whether the deprecation of the legacy framework is shown (a policy may turn it off).</summary>
    IGovernedValue<bool> DisplayLegacyFrameworkDeprecation { get; }

    /// <summary>Raised when a governance policy is loaded or changes.</summary>
    event System.EventHandler GovernanceStateChanged;

    string GetDefaultPublishPath(PublishOutputType publishType);

    void SetDefaultPublishPath(string path, PublishOutputType publishType);
}
