/*
 * ABP module that wires the package services into the container. Because of DependsOn, the core
 * module is loaded before this one. PreInitialize adds the packages settings provider to ABP's
 * setting configuration. Initialize then registers that provider, the setting-change handler and
 * the feed, manager, metadata, argument, filter, permission and organization unit services.
 */
using Castle.MicroKernel.Registration;
using Newtonsoft.Json.Serialization;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.Services.OrganizationUnits;
using UiPath.Orchestrator.Packages.Feeds;
using UiPath.Orchestrator.Packages.Metadata;
using UiPath.Orchestrator.Packages.Metadata.Arguments;
using UiPath.Orchestrator.Packages.NuGet.Model.Filtering;
using UiPath.Orchestrator.Packages.Settings;

namespace UiPath.Orchestrator.Packages
{
    [Abp.Modules.DependsOn(typeof(UiPathCoreModule))]
    public sealed class OrchestratorPackagesModule : Abp.Modules.AbpModule
    {
        /// <summary>
        /// Registers TImpl under both the interface and its own concrete type, with a single shared
        /// instance for the life of the container.
        /// </summary>
        internal static ComponentRegistration<TService> RegisterSingletonService<TService, TImpl>()
            where TService : class
            where TImpl : TService
        {
            return Component.For<TService, TImpl>()
                .ImplementedBy<TImpl>()
                .LifestyleSingleton();
        }

        /// <summary>
        /// Adding the provider in PreInitialize makes its setting definitions part of the
        /// configuration before the Initialize phase; the provider class itself is registered with
        /// the container in Initialize.
        /// </summary>
        public override void PreInitialize() => Configuration.Settings.Providers.Add<PackagesSettingProvider>();

        public override void Initialize()
        {
            IocManager.Register<PackagesSettingProvider>();
            // The setting handler is transient, so each resolution creates a new one; every other
            // service listed is a singleton whose instance is shared by all consumers.
            IocManager.IocContainer.Register(
                Component.For<OnSettingUpdatingEventHandler>().LifestyleTransient(),
                RegisterSingletonService<IFeedsManager, FeedsManager>(),
                RegisterSingletonService<IFeedStore, FeedStore>(),
                RegisterSingletonService<IProcessPackagesManager, ProcessPackagesManager>(),
                RegisterSingletonService<ILibraryPackagesManager, LibraryPackagesManager>(),
                RegisterSingletonService<IPackageMetadataManager, PackageMetadataManager>(),
                RegisterSingletonService<IPackageProjectSerializer, PackageProjectSerializer>(),
                RegisterSingletonService<IArgumentsValidator, ArgumentsValidator>(),
                RegisterSingletonService<IArgumentDefinitionsExtractor, ArgumentDefinitionsExtractor>(),
                RegisterSingletonService<IArgumentValuesExtractor, ArgumentValuesExtractor>(),
                RegisterSingletonService<IArgumentDefinitionsSerializer, ArgumentDefinitionsSerializer>(),
                RegisterSingletonService<IArgumentValuesSerializer, ArgumentValuesSerializer>(),
                RegisterSingletonService<IArgumentsHelper, ArgumentsHelper>(),
                RegisterSingletonService<IPackageMetadataValidator, PackageMetadataValidator>(),
                RegisterSingletonService<IPackageMetadataExtractor, PackageMetadataExtractor>(),
                RegisterSingletonService<IPackageQueryFilterFactory, PackageQueryFilterFactory>(),
                RegisterSingletonService<IFeedPermissionChecker, FeedPermissionChecker>(),
                RegisterSingletonService<IOrganizationUnitCache, OrganizationUnitCache>()
            );
        }
    }
}
