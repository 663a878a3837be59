/*
 * Decides at startup whether an update requires shutting down, using a short-lived service
 * locator. IsUpdateRequired creates the locator and registers the settings-related services and
 * then the update-related services, all as transient. It then registers and resolves
 * IUpdateStartUpService and passes the command-line arguments to IsShutdownRequired. The locator
 * is disposed when the using block ends, including on the early return.
 */
using System.IO.Abstractions;
using UiPath.Studio.App.Configuration;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Core.Services;
using UiPath.Studio.Shared.Interfaces;
using UiPath.Studio.Shared.Services;
using UiPath.Studio.Shell.Services;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shell.SetupExtensions;
using UiPath.Studio.Shell.Update;

namespace UiPath.Studio.Shell.ShellApplication
{
    internal class StudioUpdaterShell
    {
        /// <summary>
        /// Returns true exactly when IsShutdownRequired does, and false otherwise.
        /// </summary>
        public bool IsUpdateRequired(string[] args)
        {
            using (var serviceLocator = App.ServiceLocator.ServiceLocator.New())
            {
                RegisterSettingsService(serviceLocator);
                RegisterUpdateService(serviceLocator);
                // All registrations must be done before this resolve, since the start-up service
                // and whatever it depends on are resolved from this locator.
                serviceLocator.RegisterType<IUpdateStartUpService, UpdateStartUpService>(RegistrationType.Transient);

                var updateService = serviceLocator.ResolveType<IUpdateStartUpService>();
                if (updateService.IsShutdownRequired(args))
                    return true;
            }

            return false;
        }

        private void RegisterSettingsService(IServiceLocator serviceLocator)
        {
            // The real file system and path constants are registered so that SettingsService can
            // be built from this locator.
            serviceLocator.RegisterType<IFileSystem, FileSystem>(RegistrationType.Transient);
            serviceLocator.RegisterType<IPathConstants, PathConstants>(RegistrationType.Transient);
            serviceLocator.RegisterType<ISettingsService, SettingsService>(RegistrationType.Transient);
        }

        private void RegisterUpdateService(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IAppLauncherService, AppLauncherService>(RegistrationType.Transient);
            serviceLocator.RegisterType<IRegistryService, RegistryService>(RegistrationType.Transient);
            serviceLocator.RegisterType<IUpdateInfoService, UpdateInfoService>(RegistrationType.Transient);
            // Fully qualified type names select the SetupExtensions implementations from this
            // shell's own namespace.
            serviceLocator.RegisterType<ISetupExtensionsService, UiPath.Studio.Shell.SetupExtensions.SetupExtensionsService>(RegistrationType.Transient);
            serviceLocator.RegisterType<IGenericExtensionsService, UiPath.Studio.Shell.SetupExtensions.GenericExtensionsService>(RegistrationType.Transient);
            serviceLocator.RegisterType<IApplicationInfoService, ApplicationInfoService>(RegistrationType.Transient);
            serviceLocator.RegisterType<IToolsService, ToolsService>(RegistrationType.Transient);
            serviceLocator.RegisterType<IEnvironment, App.Wrappers.EnvironmentWrapper>(RegistrationType.Transient);
            // In this locator, message box requests are served by SilentMessageBoxService.
            serviceLocator.RegisterType<IMessageBoxService, SilentMessageBoxService>(RegistrationType.Transient);
        }
    }
}
