using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Patches
{
    public static class ServiceRegistry
    {
        /// <summary>The provider of the designer framework's patches, which the patch service applies.</summary>
        public static void RegisterInWorkflowDomain(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IFrameworkPatchProvider, FrameworkPatchProvider>(RegistrationType.Singleton);
        }
    }
}
