using UiPath.Activities.Api.Workflow.Interfaces;
using UiPath.Studio.Contracts;

namespace UiPath.Activities.Api.Workflow.Configuration
{
    /// <summary>
    /// The design API's services in the workflow domain (its host calls this): the registration that hands the
    /// API to the activity packages' metadata, which the group's metadata registration resolves.
    /// </summary>
    public static class ServiceRegistry
    {
        public static void RegisterInSecondDomain(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IWorkflowDesignApiRegistration, WorkflowDesignApiRegistration>(RegistrationType.Singleton);
        }
    }
}
