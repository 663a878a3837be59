using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Settings.Services;

namespace UiPath.Studio.Plugin.Workflow.Settings
{
    /// <summary>
    /// Service registration for settings module
    /// </summary>
    public static class ServiceRegistry
    {
        /// <summary>
        /// Service registration in shell domain
        /// </summary>
        /// <param name="serviceLocator"></param>
        public static void RegisterInShellDomain(IServiceLocator serviceLocator)
        {
            // Registers the settings service, the governance service behind its shared interface,
            // and the provider and rules processor that build and process governance configs.
            serviceLocator.RegisterType<WorkflowSettingsService>();
            serviceLocator.RegisterType<Shared.Governance.IWorkflowGovernanceService, WorkflowGovernanceService>();
            serviceLocator.RegisterType<GovernanceWorkflowProvider>();
            serviceLocator.RegisterType<WorkflowRulesProcessor>();
        }
    }
}
