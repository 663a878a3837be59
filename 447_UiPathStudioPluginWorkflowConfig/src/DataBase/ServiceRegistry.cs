using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.DataBase
{
    /// <summary>
    /// The workflow domain's database services: this version's namespace holds none, so nothing is registered.
    /// </summary>
    public static class ServiceRegistry
    {
        public static void RegisterInWorkflowDomain(IServiceLocator serviceLocator)
        {
        }
    }
}
