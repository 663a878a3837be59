using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.FindReferences.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.FindReferences
{
    /// <summary>
    /// The find-references service of the workflow's application domain (the workflow domain host
    /// calls it): the shell's proxy connects to it and runs the searches it forwards.
    /// </summary>
    public static class ServiceRegistry
    {
        public static void RegisterInWorkflowDomain(IServiceLocator serviceLocator, IProfile profile)
        {
            serviceLocator.RegisterType<IFindReferencesService, FindReferencesService>(RegistrationType.Singleton);
        }
    }
}
