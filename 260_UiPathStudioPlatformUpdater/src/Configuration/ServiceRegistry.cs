using System;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Platform.Contracts.Updater.Interfaces;
using UiPath.Studio.Platform.Updater.Services;
using UiPath.Studio.Platform.Updater.Services.Interfaces;

namespace UiPath.Studio.Platform.Updater.Configuration;

/// <summary>
/// Registry class for <see cref="PackageCachePersistenceService"/> and <see cref="PackageCacheService"/>
/// </summary>
public static class ServiceRegistry
{
    /// <summary>
    /// Register the service implementations with the service locator in form of sigletons
    /// </summary>
    /// <param name="serviceLocator">Single instance service locator</param>
    /// <param name="profile">Current profile</param>
    public static void Register(IServiceLocator serviceLocator, IProfile profile)
    {
        // These cache services are registered for every profile, console included.
        serviceLocator.RegisterType<IPackageCachePersistenceService, PackageCachePersistenceService>();
        serviceLocator.RegisterType<IPackageCacheService, PackageCacheService>();
        serviceLocator.RegisterType<IBundledPackageService, BundledPackageService>();

        serviceLocator.RegisterType<IFileCertificatePublicKeyProvider, FileCertificatePublicKeyProvider>();

        // Only non-console profiles get the search, update and feed helper services.
        var isAttended = !ProfileKeys.IsConsole(profile);

        serviceLocator.RegisterOptionalType<IPlatformPackageSearchService, PackageSearchService>(isAttended);
        serviceLocator.RegisterOptionalType<IShellPlatformUpdateService, ShellPlatformUpdateService>(isAttended);
        serviceLocator.RegisterOptionalType<IFeedHelper, FeedHelperWrapper>(isAttended);
    }

    /// <summary>
    /// Initialize services
    /// </summary>
    /// <param name="serviceResolver">Single instance service resolver</param>
    /// <param name="profile">Current profile</param>
    /// <param name="getUpdateIntervalInDays">How often the background updates are executed, in days</param>
    public static void Initialize(IServiceResolver serviceResolver, IProfile profile, Func<int?> getUpdateIntervalInDays)
    {
        // Console profiles have no update service registered, so resolving it here would fail.
        if (ProfileKeys.IsConsole(profile))
        {
            return;
        }

        var updateService = serviceResolver.ResolveType<IShellPlatformUpdateService>();
        // The interval getter must be set before the trigger, because the run reads it on a
        // background task.
        updateService.GetGovernedUpdateInterval = getUpdateIntervalInDays;
        updateService.TriggerUpdate();
    }
}
