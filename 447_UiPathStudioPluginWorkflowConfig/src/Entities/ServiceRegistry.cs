using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Entities
{
    /// <summary>
    /// The workflow domain's entities services: this version's namespace holds none, so nothing is registered or set up.
    /// </summary>
    public static class ServiceRegistry
    {
        public static void RegisterInWorkflowDomain(IServiceLocator serviceLocator)
        {
        }

        public static void SetupInWorkflowDomain(IServiceLocator serviceLocator, IAssemblyContainer assemblyContainer)
        {
        }
    }
}
