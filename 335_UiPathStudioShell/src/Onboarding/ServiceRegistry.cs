/*
 * Registers the onboarding services, windows, pages and their view models with the service
 * locator. The wizard, the user-operations view model, the first-run service and the orchestrator
 * connection cache are singletons, so every consumer shares one instance. Everything else is
 * transient, so each resolution creates a new object. As a result, every dialog the wizard opens
 * starts with a new window and new page state.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Shell.Onboarding.ViewModels;
using UiPath.Studio.Shell.Onboarding.Views;

namespace UiPath.Studio.Shell.Onboarding
{
    internal static class ServiceRegistry
    {
        internal static void Register(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<Services.IOnboardingUserOperationsVM, Services.OnboardingUserOperationsVM>(RegistrationType.Singleton);
            // One wizard instance serves all callers. It keeps only its factories and services, so
            // sharing it carries no per-dialog state.
            serviceLocator.RegisterType<Contracts.Onboarding.IOnboardingWizard, OnboardingWizard>(RegistrationType.Singleton);
            // A single FirstRunService instance serves every consumer, the wizard included.
            serviceLocator.RegisterType<App.Desktop.Settings.IFirstRunService, Services.FirstRunService>(RegistrationType.Singleton);

            // Transient because a closed WPF window cannot be shown again, so each dialog needs a
            // new window.
            serviceLocator.RegisterType<LicensingWindow>(RegistrationType.Transient);
            // Transient so each dialog's view model starts fresh instead of keeping values from an
            // earlier dialog.
            serviceLocator.RegisterType<LicenseViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<ActivateLicensePageViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<Views.MultiSelectionPage>(RegistrationType.Transient);
            serviceLocator.RegisterType<EnterpriseActivationViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<EnterpriseActivationPage>(RegistrationType.Transient);
            serviceLocator.RegisterType<ManualActivationStep1View>(RegistrationType.Transient);
            serviceLocator.RegisterType<ManualActivationStep1ViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<ManualActivationStep2View>(RegistrationType.Transient);
            serviceLocator.RegisterType<ManualActivationStep2ViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<ManualActivationStep3View>(RegistrationType.Transient);
            serviceLocator.RegisterType<ManualActivationStep3ViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<ProfileSelectionViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<ChannelSelectionViewModel>(RegistrationType.Transient);
            // Consumers resolve the interface, and each request gets a new
            // SourceControlPluginSelectionViewModel.
            serviceLocator.RegisterType<ISourceControlPluginSelectionViewModel, SourceControlPluginSelectionViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<SignInViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<SignInView>(RegistrationType.Transient);
            serviceLocator.RegisterType<SkipSignInView>(RegistrationType.Transient);
            serviceLocator.RegisterType<SelectTenantViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<SelectTenantView>(RegistrationType.Transient);
            serviceLocator.RegisterType<ConnectToOrchestratorViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<ConnectToOrchestratorView>(RegistrationType.Transient);
			// Singleton, so one cache instance outlives the transient pages and dialogs that use
			// it.
			serviceLocator.RegisterType<Services.IOrchestratorConnectionCache, Services.OrchestratorConnectionCache>(RegistrationType.Singleton);
        }
    }
}
