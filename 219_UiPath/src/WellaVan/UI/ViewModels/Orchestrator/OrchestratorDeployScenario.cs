/*
 * Roles an Orchestrator deployment can take: standalone, primary or secondary.
 */
namespace WellaVan.UI.ViewModels.Orchestrator
{
    public enum OrchestratorDeployScenario
    {
        Standalone,
        Primary,
        Secondary
    }
}
