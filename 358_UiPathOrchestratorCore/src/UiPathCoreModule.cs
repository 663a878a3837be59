using Abp;
using Abp.Modules;
using Abp.Reflection.Extensions;
using UiPath.Orchestrator.Core.Alerts;
using UiPath.Orchestrator.Core.Extensions;

namespace UiPath.Orchestrator.Core
{
    /// <summary>
    /// The orchestrator core's module: tenants on, the alerts' notification definitions, the
    /// core's setting definitions, the folder data filters, and the core's services registered by
    /// the framework's conventions.
    /// </summary>
    [DependsOn(typeof(AbpKernelModule))]
    public class UiPathCoreModule : AbpModule
    {
        public override void PreInitialize()
        {
            Configuration.MultiTenancy.IsEnabled = true;
            Configuration.Notifications.Providers.Add<UiAlertProvider>();
            Configuration.Settings.Providers.Add<Settings.CoreSettingProvider>();
            Configuration.UnitOfWork.RegisterFilter(UnitOfWorkExtensions.MustHaveOrganizationUnitFilter, true);
            Configuration.UnitOfWork.RegisterFilter(UnitOfWorkExtensions.MayHaveOrganizationUnitFilter, true);

            // The session and the host's license are served by the classes that
            // hold them under other names; registered before the framework's own (at its
            // initialization), so that theirs are not the defaults.
            IocManager.IocContainer.Register(
                Castle.MicroKernel.Registration.Component.For<Abp.Runtime.Session.IAbpSession, Application.Interfaces.IUiSession, UiPathSession.UiClaimsAbpSession>()
                    .ImplementedBy<UiPathSession.UiClaimsAbpSession>().Named("UiPath.Orchestrator.Core.UiSession").LifestyleSingleton(),
                Castle.MicroKernel.Registration.Component.For<Services.Licenses.IHostLicenseManager>()
                    .ImplementedBy<Services.Licenses.LicenseManager>().Named("UiPath.Orchestrator.Core.HostLicenseManager").LifestyleTransient());
        }

        public override void Initialize()
        {
            IocManager.RegisterAssemblyByConvention(typeof(UiPathCoreModule).GetAssembly());
            // The clients of the credentials proxies that the credential store hosts name.
            IocManager.Register<Services.CredentialStoreHosts.IHostedSecureStoreClientFactory, Services.CredentialStoreHosts.HostedSecureStoreClientFactory>(Abp.Dependency.DependencyLifeStyle.Transient);
            // The directory's users and groups over the Active Directory client (its domain resolver as
            // the directory settings say), the personal workspace feature and the identity service's
            // integration (its API client is the host's).
            IocManager.IocContainer.Register(
                Castle.MicroKernel.Registration.Component.For<DirectoryService.IDirectoryUserManager>().ImplementedBy<DirectoryService.DirectoryUserManager>().LifestyleTransient(),
                Castle.MicroKernel.Registration.Component.For<DirectoryService.IDirectoryClient>().ImplementedBy<ActiveDirectory.ActiveDirectoryClient>().LifestyleSingleton(),
                Castle.MicroKernel.Registration.Component.For<DirectoryService.IDirectoryProtocol>().ImplementedBy<ActiveDirectory.ActiveDirectoryProtocol>().LifestyleSingleton(),
                Castle.MicroKernel.Registration.Component.For<DirectoryService.IDomainResolver>().UsingFactoryMethod(kernel =>
                    kernel.Resolve<Microsoft.Extensions.Options.IOptions<DirectoryService.DirectorySettings>>().Value.UseNativeDomainResolver
                        ? new ActiveDirectory.NativeDomainResolver()
                        : (DirectoryService.IDomainResolver)new ActiveDirectory.LdapDomainResolver(kernel.Resolve<Castle.Core.Logging.ILogger>())).LifestyleSingleton(),
                Castle.MicroKernel.Registration.Component.For<FeatureFlags.IPersonalWorkspaceFeatureChecker>().ImplementedBy<FeatureFlags.PersonalWorkspaceFeatureChecker>().LifestyleTransient(),
                Castle.MicroKernel.Registration.Component.For<IdentityServer.IIdentityServerClient>().ImplementedBy<IdentityServer.IdentityServerIntegration>().LifestyleTransient());
            // The user module's store of the alerts, their subscriptions and the users' alerts.
            IocManager.Register<Abp.Notifications.INotificationStore, Abp.Notifications.NotificationStore>(Abp.Dependency.DependencyLifeStyle.Transient);
            // The bucket files are stored by the buckets manager, which the conventions register
            // under its own name only.
            IocManager.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<Interfaces.IBlobFileStorage>()
                .UsingFactoryMethod(kernel => kernel.Resolve<Services.Blobs.BucketsManager>()).LifestyleTransient());
        }
    }
}
