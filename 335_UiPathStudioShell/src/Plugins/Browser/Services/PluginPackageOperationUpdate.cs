/*
 * Runs a plugin package update through the shared install machinery of PackageOperationBase. The
 * constructor builds a plugin-specific behavior from the referenced packages, feeds and plugin
 * kind, passes it to the base, and stores the requested packages in the base's operation context.
 * TryExecute runs the base install loop, then reads that context to report either the refused
 * packages or the requested packages that were restored.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Licensing;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Plugins.Models;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Core.CommonServices.Packaging.Interfaces;
using UiPath.Studio.Core.Services.Packaging;

namespace UiPath.Studio.Shell.Plugins.Browser.Services;

internal class PluginPackageOperationUpdate : PackageOperationBase
{
    /// <summary>
    /// Lets a container supply the four runtime arguments while it resolves the remaining services
    /// itself.
    /// </summary>
    public delegate PluginPackageOperationUpdate Factory(IEnumerable<ProjectPackage> referencedPackages,
        IEnumerable<ProjectPackage> requestedPackages, IEnumerable<IFeed> feeds, string pluginKind);

    /// <summary>
    /// The behavior factory takes a function for feeds, so the given sequence is wrapped in a
    /// lambda that returns the same object on every call.
    /// </summary>
    public PluginPackageOperationUpdate(IEnumerable<ProjectPackage> referencedPackages,
        IEnumerable<ProjectPackage> requestedPackages, IEnumerable<IFeed> feeds, string pluginKind,
        PluginPackageOperationBehavior.Factory behaviorFactory, IPackageInstaller packageManager,
        IOutputLoggerService outputLoggerService, IFeedService feedService, IFileSystem fileSystem,
        IBusyService busyService, IDispatcherService dispatcherService, IMessageBoxService messageBoxService,
        IPackagesLicensesValidator packageLicenseValidator, IPackageDependenciesService packageDependenciesService, ITelemetryProvider telemetryProvider)
        : base(
            behaviorFactory(referencedPackages, () => feeds, pluginKind), packageManager, outputLoggerService,
            feedService, fileSystem, busyService, dispatcherService, messageBoxService, packageLicenseValidator, packageDependenciesService, telemetryProvider)
    {
        // The context belongs to the base, so this can only be set after base construction, and
        // TryExecute reads its result from the same context.
        _context.RequestedPackages = requestedPackages;
    }

    public async Task<PackageUpdateResult> TryExecute(CancellationToken cancellationToken)
    {
        await AttemptInstallLoop(cancellationToken);
        // When the loop stops installation, only RefusedPackages is reported and no installed
        // packages are returned.
        if (!_context.ContinueInstallation)
        {
            return new PackageUpdateResult { Success = false, RefusedPackages = _context.RefusedPackages };
        }
        return
            new PackageUpdateResult
            {
                Success = true, InstalledPackages = _context.RestoredRequestedPackages
            };
    }
}
