/*
 * Registers project validation: the validation service with default registration and the validator
 * as a singleton.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Core.CommonServices;

namespace UiPath.Studio.Shell.Validation;

public static class ServiceRegistry
{
    public static void Register(IServiceLocator serviceLocator)
    {
        serviceLocator.RegisterType<IProjectValidationService, ProjectValidationService>();
        serviceLocator.RegisterType<IProjectValidator, ProjectValidator>(RegistrationType.Singleton);
    }
}
