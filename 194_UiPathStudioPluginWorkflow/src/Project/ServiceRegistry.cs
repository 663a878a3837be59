/*
 * Registers the project services with a service locator, split by where they run. The shell domain
 * gets loading, reloading, publish validation, save-as and the language view model, and the
 * workflow domain gets only the activities registration service. Every registration is a
 * singleton. The project loader is chosen by the profile key, so the profile must be known before
 * the shell-domain call.
 */
using UiPath.Studio.Plugin.Workflow.CLISupport;
using UiPath.Studio.Plugin.Workflow.Project.Publish.Services;
using UiPath.Studio.Plugin.Workflow.Project.Services;
using UiPath.Studio.Plugin.Workflow.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Project.ViewModels;
using UiPath.Studio.Plugin.Workflow.Publish.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.ProjectPackager.Publish.Services;
using UiPath.Studio.App.ServiceLocator;

namespace UiPath.Studio.Plugin.Workflow.Project
{
    public static class ServiceRegistry
    {
        public static void RegisterInShellDomain(IServiceLocator serviceLocator, IProfile profile)
        {
            // This is an exact, case-sensitive match, so any other key, including one cased
            // differently, gets the standard loader.
            if (profile.ProfileKey == "Console")
            {
                serviceLocator.RegisterType<IProjectLoaderService, CLIProjectLoaderService>(RegistrationType.Singleton);
            }
            else
            {
                serviceLocator.RegisterType<IProjectLoaderService, Services.ProjectLoaderService>(RegistrationType.Singleton);
            }

            serviceLocator.RegisterType<IProjectReloadService, Services.ProjectReloadService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IProjectPublishValidator, ProjectPublishValidator>(RegistrationType.Singleton);
            // Registers one unnamed publish validation service plus four named ones keyed by
            // project kind. Asking by name "Library", "Process", "Tests" or "Template" gives the
            // matching validator, and the unnamed one serves requests without a name.
            serviceLocator.RegisterType<IPublishValidationService, ProjectPublishValidationService>(RegistrationType.Singleton);
            serviceLocator.RegisterNamedType<IPublishValidationService, LibraryPublishValidationService>("Library", RegistrationType.Singleton);
            serviceLocator.RegisterNamedType<IPublishValidationService, ProcessPublishValidationService>("Process", RegistrationType.Singleton);
            serviceLocator.RegisterNamedType<IPublishValidationService, TestsPublishValidationService>("Tests", RegistrationType.Singleton);
            serviceLocator.RegisterNamedType<IPublishValidationService, TemplatePublishValidationService>("Template", RegistrationType.Singleton);
            serviceLocator.RegisterType<IWorkflowProjectSaveAsService, WorkflowProjectSaveAsService>(RegistrationType.Singleton);
            // Registered as its concrete type, so it is resolved by class rather than through an
            // interface.
            serviceLocator.RegisterType<ProjectLanguageViewModel>(RegistrationType.Singleton);
        }

        public static void RegisterInWorkflowDomain(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IActivitiesRegistrationService, ActivitiesRegistrationService>(RegistrationType.Singleton);
        }
    }
}
