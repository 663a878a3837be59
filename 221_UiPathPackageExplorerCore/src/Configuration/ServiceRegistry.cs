/*
 * Registers the package explorer's services with a service locator in two groups. RegisterBefore
 * covers feed governance, predefined feeds, feed persistence, feed search capability, package
 * installation and rules processing. RegisterAfter covers search indexes, filtering, feed
 * verification, dependencies, versions and license validation. Some registrations pass
 * RegistrationType.PerResolve and the rest use the locator's default. The all-dependencies search
 * service is built from another registered service rather than mapped to a concrete type.
 */
using UiPath.PackageExplorer.Core.Services;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Shell.Packaging;

namespace UiPath.PackageExplorer.Core.Configuration
{
    public static class ServiceRegistry
    {
        public static void RegisterAfter(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IFeedVerificationService, FeedVerificationService>();
            serviceLocator.RegisterType<IFilterPackagesService, FilterPackagesService>();
            serviceLocator.RegisterType<ISearchServiceIndex, SearchServiceIndex>();
            serviceLocator.RegisterType<IInstalledPackagesSearchServiceIndex, InstalledPackagesSearchServiceIndex>(RegistrationType.PerResolve);
            serviceLocator.RegisterType<IProjectPackagesSearchServiceIndex, ProjectPackagesSearchServiceIndex>();

            // Bound through a factory instead of a type: resolving it resolves
            // ISearchServiceIndex, registered above, and returns the service that index creates,
            // so that earlier registration must stay in place.
            serviceLocator.RegisterType<IAllDependenciesSearchService>(locator => locator.ResolveType<ISearchServiceIndex>().GetAllDependenciesSearchService(), RegistrationType.PerResolve);
            serviceLocator.RegisterType<IPackageExplorerService, PackageExplorerService>(RegistrationType.PerResolve);

            serviceLocator.RegisterType<ISingleFeedSearchService, SingleFeedSearchService>(RegistrationType.PerResolve);
            serviceLocator.RegisterType<IPackagesLicensesValidator, PackagesLicensesValidator>(RegistrationType.PerResolve);

            serviceLocator.RegisterType<IPackageDependenciesService, PackageDependenciesService>();
            serviceLocator.RegisterType<IPackageVersionsService, PackageVersionsService>(RegistrationType.PerResolve);
        }

        public static void RegisterBefore(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IFeedsGovernanceService, FeedsGovernanceService>();
            serviceLocator.RegisterType<IPredefinedFeedsService, PredefinedFeedsService>();
            serviceLocator.RegisterType<IFeedPersistanceService, FeedPersistanceService>(RegistrationType.PerResolve);
            serviceLocator.RegisterType<IFeedService, FeedService>();
            serviceLocator.RegisterType<IFeedSearchCapabilityService, FeedSearchCapabilityService>();
            serviceLocator.RegisterType<IPackageInstaller, PackageInstaller>();

            // These are registered by concrete class with no interface, so consumers resolve them
            // as these classes.
            serviceLocator.RegisterType<GovernanceFeedsProvider>();
            serviceLocator.RegisterType<PackageManagerRulesProcessor>();
        }
    }
}
