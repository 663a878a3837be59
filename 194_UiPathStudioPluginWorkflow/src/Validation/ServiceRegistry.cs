using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Plugin.Workflow.Validation
{
    public static class ServiceRegistry
    {
        /// <summary>
        /// The workflow files' validation in the designers' domain: the file validator service with its
        /// per-file validators (made through WorkflowFileValidator.Factory), the validation cache, the
        /// business structure check the validators run, and the light validation. Every profile gets
        /// the same services.
        /// </summary>
        public static void RegisterInWorkflowDomain(IServiceLocator serviceLocator, IProfile profile)
        {
            serviceLocator.RegisterType<IWorkflowFileValidatorService, WorkflowFileValidatorService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<WorkflowFileValidator>(RegistrationType.Transient);
            serviceLocator.RegisterType<IValidationCacheService, ValidationCacheService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IBusinessWorkflowStructureValidatorService, BusinessWorkflowStructureValidatorService>(RegistrationType.Transient);
            serviceLocator.RegisterType<ILightValidationService, LightValidationService>(RegistrationType.Singleton);
        }
    }
}
