/*
 * Registers the publish feature with the service locator. The ribbon service and the wizard UI
 * builder are singletons. The wizard pages, the context, the wizard view model and the page view
 * models are transient, so each resolution yields a new instance. This must run before any of
 * these types is resolved.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Publish.Services;
using UiPath.Studio.Plugin.Workflow.Publish.ViewModels;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    public static class ServiceRegistry
    {
        public static void Register(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IPublishRibbonService, PublishRibbonService>(RegistrationType.Singleton);
            // Pages are transient, so no page instance is shared between resolutions.
            serviceLocator.RegisterType<CertificateSigningPage>(RegistrationType.Transient);
            serviceLocator.RegisterType<PackagePropertiesPage>(RegistrationType.Transient);
            serviceLocator.RegisterType<PublishOptionsPage>(RegistrationType.Transient);
            serviceLocator.RegisterType<TemplateInfoPage>(RegistrationType.Transient);
            serviceLocator.RegisterType<ObjectBrowserPage>(RegistrationType.Transient);
            // The wizard builder's factories resolve the wizard and its page view models by their
            // interfaces, with the context and command handed in; each wizard gets fresh ones.
            serviceLocator.RegisterType<IWizardUiBuilderService, WizardUiBuilderService>(RegistrationType.Singleton);
            // Because the context is transient, each resolution creates a new PublishContext with
            // its own validator.
            serviceLocator.RegisterType<IPublishContext, PublishContext>(RegistrationType.Transient);
            serviceLocator.RegisterType<IPublishWizardViewModel, PublishWizardViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<IPackagePropertiesViewModel, PackagePropertiesViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<IPublishOptionsViewModel, PublishOptionsViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<ICertificateSigningViewModel, CertificateSigningViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<ITemplateInfoViewModel, TemplateInfoViewModel>(RegistrationType.Transient);
        }
    }
}
