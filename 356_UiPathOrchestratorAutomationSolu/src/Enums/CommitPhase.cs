/*
 * Names the two phases in which a solution commit can run.
 */
namespace UiPath.Orchestrator.AutomationSolutions.Core.Enums;

public enum CommitPhase
{
    DeploymentSuccess = 0,
    Activate = 1,
}
