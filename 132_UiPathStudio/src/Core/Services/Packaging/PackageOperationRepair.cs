/*
 * Repairs all of the project's package references by asking to install the full referenced set at
 * the versions already recorded, then reloading. GetResult pairs each requested package with the
 * installed package of the same Id. It marks the entry valid only when that installed package
 * carries assemblies. GetSpecificInstallVersion hands back the recorded version for each package.
 * Execute follows the same order as the remove operation: retry while the context asks, stop if it
 * says not to continue, reload, then refresh the UI.
 */
namespace UiPath.Studio.Core.Services.Packaging
{
    using System;
    using System.Collections.Generic;
    using System.IO.Abstractions;
    using System.Threading;
    using System.Threading.Tasks;
    using Contracts;
    using Contracts.Desktop;
    using Contracts.Desktop.MVVM;
    using PackageExplorer.Core.Services.Interfaces;

    using System.Linq;

    using UiPath.Shared.Extensions;
    using UiPath.Studio.Contracts.Packaging;
    using UiPath.Studio.Core.LocalizationResources;

    internal class PackageOperationRepair : PackageOperationWithReload
    {
        public PackageOperationRepair(
            IPackageInstaller packageManager,
            IOutputLoggerService outputLoggerService,
            IFeedService feedService,
            IProjectService projectService,
            IDocumentService documentService,
            IMessageBoxService messageBoxService,
            IDispatcherService dispatcherService,
            IFileSystem fileSystem,
            IBusyService busyService,
            IPackagesLicensesValidator packagesLicensesValidator,
            IProjectUIService projectUiService,
            Contracts.Interfaces.IPackageDependenciesService packageDependenciesService,
            Analytics.Contracts.ITelemetryProvider telemetryProvider)
            : base(packageManager, outputLoggerService, feedService, projectService, documentService, messageBoxService, dispatcherService, fileSystem, busyService, packagesLicensesValidator, projectUiService, packageDependenciesService, telemetryProvider)
        {
            // The project's own reference collection is used as the request directly, without
            // copying it.
            _context.RequestedPackages = Project.ReferencedPackages;
        }

        public async Task Execute(CancellationToken cancellationToken)
        {
            using (BusyService.Begin(strings.PackageOperation_Repair))
            {
                do
                {
                    await AttemptInstall(cancellationToken);
                }
                while (_context.Retry && !cancellationToken.IsCancellationRequested);

                if (!_context.ContinueInstallation)
                {
                    return;
                }

                await Reload(_context.RestoredRequestedPackages, _context.RequestedPackages);
            }

            await RefreshProjectUI();
        }

        protected override IEnumerable<ProjectPackage> GetResult(IEnumerable<ProjectPackage> requestedPackages, IEnumerable<ProjectPackage> installedPackages)
        {
            IList<ProjectPackage> result = new List<ProjectPackage>();
            // The output keeps the order and count of requestedPackages. Installed packages that
            // no request names are left out.
            requestedPackages.ForEach(req =>
            {
                // This is the first installed package whose Id matches under Comparison, or null
                // when that package was not installed.
                var ins = installedPackages.FirstOrDefault(i => string.Equals(i.Id, req.Id, Comparison));
                // An entry is valid only when a match exists and has at least one assembly. A null
                // match, null Assemblies or an empty list all give false.
                var isValid = ins?.Assemblies?.Any() == true;

                // Example: if A 1.0 is requested and A 1.2 is installed with assemblies, the entry
                // is A 1.2 and valid. If A was not installed at all, it stays A 1.0, is invalid,
                // and gets null assemblies.
                var packageToAdd = new ProjectPackage(req, ins?.Assemblies)
                {
                    IsValid = isValid,
                    Version = isValid ? ins.Version : req.Version
                };

                result.Add(packageToAdd);
            });

            return result;
        }

        /// <summary>
        /// The recorded version is returned for every package, so the repair install never picks a
        /// different version.
        /// </summary>
        protected override string GetSpecificInstallVersion(string packageId, string originalVersion)
        {
            return originalVersion;
        }
    }
}
