/*
 * Installs a caller-supplied set of packages as the project's requested references, then checks
 * their assemblies before reloading. TryExecute retries AttemptInstall while the shared context
 * asks. It returns false with the refused packages when installation should not continue. If
 * NeedsSaveCheck says a check is needed, the project checks the restored assemblies. Packages that
 * fail that check and are not already referenced are listed in a warning and returned with false.
 * Otherwise the method reloads, refreshes the UI, and returns true with an empty list.
 */
namespace UiPath.Studio.Core.Services.Packaging
{
    using System;
    using System.Collections.Generic;
    using System.IO.Abstractions;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Contracts;
    using Contracts.Desktop;
    using Contracts.Desktop.MVVM;
    using Contracts.Packaging;
    using PackageExplorer.Core.Services.Interfaces;
    using Studio.Core.LocalizationResources;

    public class PackageOperationUpdate : PackageOperationWithReload
    {
        public PackageOperationUpdate(
            IPackageInstaller packageManager,
            IOutputLoggerService outputLoggerService,
            IProjectService projectService,
            IFeedService feedService,
            IDocumentService documentService,
            IMessageBoxService messageBoxService,
            IDispatcherService dispatcherService,
            IFileSystem fileSystem,
            IBusyService busyService,
            IPackagesLicensesValidator packagesLicensesValidator,
            IProjectUIService projectUiService,
            Contracts.Interfaces.IPackageDependenciesService packageDependenciesService,
            IEnumerable<ProjectPackage> packages,
            Analytics.Contracts.ITelemetryProvider telemetryProvider)
            : base(packageManager, outputLoggerService, feedService, projectService, documentService, messageBoxService, dispatcherService, fileSystem, busyService, packagesLicensesValidator, projectUiService, packageDependenciesService, telemetryProvider)
        {
            // The caller's sequence is copied into a list, so the request does not depend on that
            // sequence afterwards.
            _context.RequestedPackages = packages.ToList();
        }

        public async Task<(bool? operationResult, IEnumerable<ProjectPackage> unstableReferences)> TryExecute(CancellationToken cancellationToken)
        {
            using (BusyService.Begin(strings.PackageOperation_RestoreDependencies))
            {
                do
                {
                    await AttemptInstall(cancellationToken);
                }
                while (_context.Retry && !cancellationToken.IsCancellationRequested);

                if (!_context.ContinueInstallation)
                {
                    return (false, _context.RefusedPackages);
                }

                // The assemblies of every restored requested package are checked. When no check is
                // needed, the error list is empty and the block below is skipped.
                var errorAssemblies = NeedsSaveCheck(Project.ReferencedPackages, _context.RequestedPackages) ?
                                        await Project.CheckReferences(_context.RestoredRequestedPackages.SelectMany(pa => pa.Assemblies), cancellationToken) :
                                        Enumerable.Empty<string>();

                if (errorAssemblies.Any())
                {
                    // A package is in error when any of its assemblies appears in the error list
                    // under Comparer and no current reference shares its Id. Failures in packages
                    // that are already referenced therefore do not stop the update.
                    var packagesInError = _context.RestoredRequestedPackages
                        .Where(pa => pa.Assemblies.Any(asm => errorAssemblies.Contains(asm, Comparer)))
                        .Where(pe => !Project.ReferencedPackages.Any(pp => string.Equals(pe.Id, pp.Id, Comparison)))
                        .ToList();

                    if (packagesInError.Any())
                    {
                        var separator = Environment.NewLine;

                        // Aggregate has at least one element here because of the Any check.
                        // Example: X 1.0 and Y 2.0 produce the formatted header, then "X 1.0" and
                        // "Y 2.0" on separate lines.
                        _messageBoxService.ShowWarning(
                            string.Format(strings.PackageCanNotBeInstalled, separator) +
                            packagesInError.Select(pe => $"{pe.Id} {pe.Version}").Aggregate((str, current) => $"{str}{separator}{current}"));

                        return (false, packagesInError.ToList());
                    }
                }

                await Reload(_context.RestoredRequestedPackages, _context.RequestedPackages);
                // Unlike the remove and repair operations, this UI refresh runs inside the busy
                // scope.
                await RefreshProjectUI();

                return (true, Enumerable.Empty<ProjectPackage>());
            }
        }
    }
}
