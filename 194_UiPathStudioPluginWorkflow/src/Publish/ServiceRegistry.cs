using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Publish.Services;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    public static class ServiceRegistry
    {
        public static void Register(IServiceLocator serviceLocator)
        {
            // One ribbon service is shared across the app, while wizard pages are transient so
            // each wizard gets fresh pages.
            serviceLocator.RegisterType<IPublishRibbonService, PublishRibbonService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<CertificateSigningPage>(RegistrationType.Transient);
            serviceLocator.RegisterType<PackagePropertiesPage>(RegistrationType.Transient);
            serviceLocator.RegisterType<PublishOptionsPage>(RegistrationType.Transient);
            serviceLocator.RegisterType<TemplateInfoPage>(RegistrationType.Transient);
            serviceLocator.RegisterType<ObjectBrowserPage>(RegistrationType.Transient);
        }
    }
}
