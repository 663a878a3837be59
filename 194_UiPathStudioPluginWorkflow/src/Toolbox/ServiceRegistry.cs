using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Toolbox.TypeCache;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    public static class ServiceRegistry
    {
        /// <summary>The builder of the toolbox's node of activities that can be installed (one per toolbox view model).</summary>
        public static void RegisterInWorkflowDomain(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IDiscoveredNodeViewModelBuilder, DiscoveredNodeViewModelBuilder>(RegistrationType.Transient);
        }
    }
}
