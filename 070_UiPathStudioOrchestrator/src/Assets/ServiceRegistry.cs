using UiPath.Studio.Contracts;

namespace UiPath.Studio.Orchestrator.Assets
{
    /// <summary>
    /// The Orchestrator assets' services in the workflow domain: this version's assets namespace holds only the
    /// assets service's request contract, so nothing is registered.
    /// </summary>
    public static class ServiceRegistry
    {
        public static void RegisterInWorkflowDomain(IServiceLocator serviceLocator)
        {
        }
    }
}
