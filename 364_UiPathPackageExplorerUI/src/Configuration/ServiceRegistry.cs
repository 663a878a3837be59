/*
 * Registers the package explorer's view models, behaviors and services with the supplied service
 * locator, each as either a Transient or a ContextSpecificSingleton registration. It also wires
 * the hyperlink behavior's app launcher lookup to the same locator, so it should run before those
 * types or that behavior are first used.
 */
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.PackageExplorer.UI.Behaviors;
using UiPath.PackageExplorer.UI.Services;
using UiPath.PackageExplorer.UI.Services.Interfaces;
using UiPath.PackageExplorer.UI.ViewModels;
using UiPath.PackageExplorer.UI.ViewModels.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Shared.Interfaces;

namespace UiPath.PackageExplorer.UI.Configuration
{
    public static class ServiceRegistry
    {
        public static void Register(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IDisclaimerRegistryService, DisclaimerRegistryService>(RegistrationType.ContextSpecificSingleton);
            serviceLocator.RegisterType<IPackageExplorerViewModel, PackageExplorerViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<IProjectPackageExplorerBehavior, ProjectPackageExplorerBehavior>(RegistrationType.Transient);
            serviceLocator.RegisterType<IProjectPackageExplorerFactory, ProjectPackageExplorerFactory>(RegistrationType.ContextSpecificSingleton);
            serviceLocator.RegisterType<IPackageFeedSettingsViewModel, PackageFeedSettingsViewModel>(RegistrationType.ContextSpecificSingleton);
            serviceLocator.RegisterType<IReadOnlyPackageExplorerViewModel, ReadOnlyPackageExplorerViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<IRealTimePackageExplorerBehavior, RealtimePackageExplorerBehavior>(RegistrationType.ContextSpecificSingleton);
            serviceLocator.RegisterType<INuGetLicensesConfirmationService, NuGetLicensesUiConfirmationService>(RegistrationType.ContextSpecificSingleton);
            serviceLocator.RegisterType<INuGetLicenseConfirmationViewModel, NuGetLicenseConfirmationViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<IPackageExplorerMessagingService, ViewModels.Interfaces.PackageExplorerMessagingService>(RegistrationType.ContextSpecificSingleton);
            // The lambda captures the locator and resolves IAppLauncherService each time the
            // behavior calls it, so the service is looked up at navigation time and need not be
            // registered before this line runs.
            HyperlinkNavigateBehavior.AppLauncherServiceFunc = () => serviceLocator.ResolveType<IAppLauncherService>();
        }
    }
}
