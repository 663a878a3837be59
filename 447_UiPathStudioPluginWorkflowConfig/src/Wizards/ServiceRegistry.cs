using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Configuration;

namespace UiPath.Studio.Plugin.Workflow.Wizards
{
    /// <summary>The workflow domain's wizards: their repository, which the host adds to the service loaders.</summary>
    public static class ServiceRegistry
    {
        public static void RegisterInWorkflowDomain(IServiceLocator serviceLocator, IProfile profile)
        {
            serviceLocator.RegisterType<IWizardRepository, WizardRepository>(RegistrationType.Singleton);
        }
    }
}
