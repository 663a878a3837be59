/*
 * Registers the plugin's services with the Studio service locator, but only for a Studio Pro
 * profile. For other profiles nothing is registered and false is returned. Shared services are
 * registered as singletons, so every resolve returns the same instance. View models and
 * SolmanIPCService are transient, so every resolve builds a new object.
 */
using RestSharp;
using UiPath.Studio.App.Desktop.Settings;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Plugin;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Interfaces.SolutionManager;
using UiPath.Studio.Plugin.TestManagement.Services;
using UiPath.Studio.Plugin.TestManagement.ViewModels;
using UiPath.Studio.Plugin.TMH.Services;
using UiPath.Studio.Plugin.TMH.Settings;
using UiPath.Studio.Plugin.TMH.ViewModels;
using UiPath.Studio.TMHApi;
using UiPath.Studio.TMHApi.Authentication;
using UiPath.Studio.TMHApi.Utils;
using ISettingsService = UiPath.Studio.Plugin.TMH.Services.ISettingsService;

namespace UiPath.Studio.Plugin.TMH.Configuration
{
    public class ServiceRegistry : IStudioPluginServiceRegistry
    {
        public bool Register(IServiceLocator serviceLocator, IProfile currentProfile)
        {
            // Returning before any registration leaves the locator untouched for non-Pro profiles.
            if (!currentProfile.IsStudioPro())
            {
                return false;
            }

            serviceLocator.RegisterType<ISettingsService, SettingsService>(RegistrationType.Singleton);
            // As a singleton, one RestClient instance is shared by every service that resolves
            // IRestClient.
            serviceLocator.RegisterType<IRestClient, RestClient>(RegistrationType.Singleton);
            // This is registered under its own concrete type, so consumers resolve the class
            // rather than an interface.
            serviceLocator.RegisterType<TestManagerRequestHandler, TestManagerRequestHandler>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IAuthenticationService, AuthenticationService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<ITestManagerApiClientFactory, TestManagerApiClientFactory>(RegistrationType.Singleton);
            serviceLocator.RegisterType<ITestManagerService, TestManagerService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IProjectSettingsPageProvider, TestManagerSettingsPageProvider>(RegistrationType.Singleton);
            // Transient registration gives each dialog a fresh view model, so no selection or
            // search text carries over between openings.
            serviceLocator.RegisterType<LinkTestManagerTestCaseViewModel, LinkTestManagerTestCaseViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<ISolmanService, SolmanService>(RegistrationType.Singleton);
            // Unlike SolmanService, this is transient, so each resolve gets its own IPC service
            // instance.
            serviceLocator.RegisterType<ISolmanIPCService, SolmanIPCService>(RegistrationType.Transient);
            serviceLocator.RegisterType<IStudioService, StudioService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<OpenOrCreateTestAutomationProjectViewModel, OpenOrCreateTestAutomationProjectViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<SAPConfigurationViewModel, SAPConfigurationViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<WaitForSolmanViewModel, WaitForSolmanViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<CreateTestManagerTestCaseViewModel, CreateTestManagerTestCaseViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<ISolmanRegistrationService, SolmanRegistrationService>(RegistrationType.Singleton);
            // Returning true tells the host that the plugin's services are available.
            return true;
        }
    }
}
