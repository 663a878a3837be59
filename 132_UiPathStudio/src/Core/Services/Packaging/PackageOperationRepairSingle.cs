/*
 * Repairs one named package while reinstalling the project's whole reference set. The name of the
 * package to repair is stored at construction and changes two steps. GetSpecificInstallVersion
 * keeps that package at its original version and sends every other package to the base rule.
 * GetResult accepts any installed version for the repaired package but requires other packages to
 * match their requested version. Execute retries AttemptInstall as the shared context asks,
 * reloads with null in place of the requested list, and then refreshes the project UI.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Packaging;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Core.LocalizationResources;
using UiPath.Shared.Extensions;

namespace UiPath.Studio.Core.Services.Packaging
{
    internal class PackageOperationRepairSingle : PackageOperationWithReload
    {
        /// <summary>
        /// Holds the Id of the package under repair. It is assigned only in the constructor and is
        /// never null or empty.
        /// </summary>
        private string _packageToRepair;

        public PackageOperationRepairSingle(
            IPackageInstaller simplePackageManagerService,
            IOutputLoggerService outputLoggerService,
            IFeedService feedService,
            IProjectService projectService,
            IDocumentService documentService,
            IMessageBoxService messageBoxService,
            IDispatcherService dispatcherService,
            IFileSystem fileSystem,
            IBusyService busyService,
            IProjectUIService projectUiService,
            Contracts.Interfaces.IPackageDependenciesService packageDependenciesService,
            IPackagesLicensesValidator packagesLicensesValidator,
            string packageToRepair,
            Analytics.Contracts.ITelemetryProvider telemetryProvider)
            : base(simplePackageManagerService, outputLoggerService, feedService, projectService, documentService, messageBoxService, dispatcherService, fileSystem, busyService, packagesLicensesValidator, projectUiService, packageDependenciesService, telemetryProvider)
        {
            // A null or an empty Id both throw ArgumentNullException.
            _packageToRepair = !string.IsNullOrEmpty(packageToRepair) ?
                                packageToRepair :
                                throw new ArgumentNullException(nameof(packageToRepair));

            // The full reference set is requested, not only the package being repaired.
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

                // Null is passed where the remove and full-repair operations pass the requested
                // list; Reload decides what that means.
                await Reload(_context.RestoredRequestedPackages, null);
            }

            await RefreshProjectUI();
        }

        protected override IEnumerable<ProjectPackage> GetResult(IEnumerable<ProjectPackage> requestedPackages, IEnumerable<ProjectPackage> installedPackages)
        {
            IList<ProjectPackage> result = new List<ProjectPackage>();
            requestedPackages.ForEach(req =>
            {
                var ins = installedPackages.FirstOrDefault(i => string.Equals(i.Id, req.Id, Comparison));
                // An entry is valid when three things hold: an installed match exists, that match
                // has assemblies, and either it is the package under repair or its installed
                // version equals the requested one under VersionEquals. Example: when repairing B,
                // B 2.1 installed against 2.0 requested is valid. An unrelated C installed at 3.1
                // against 3.0 requested is invalid.
                var isValid = ins != null && (string.Equals(_packageToRepair, req.Id, Comparison) || VersionEquals(ins.Version, req.Version)) && ins.Assemblies?.Any() == true;

                // Invalid entries keep the requested version, so C in that example stays recorded
                // at 3.0.
                var packageToAdd = new ProjectPackage(req, ins?.Assemblies)
                {
                    IsValid = isValid,
                    Version = isValid ? ins.Version : req.Version
                };

                result.Add(packageToAdd);
            });

            return result;
        }

        protected override string GetSpecificInstallVersion(string packageId, string originalVersion)
        {
            // Only the package under repair is pinned to its original version. All others use
            // whatever version the base class chooses.
            return string.Equals(packageId, _packageToRepair, Comparison) ? originalVersion : base.GetSpecificInstallVersion(packageId, originalVersion);
        }
    }
}
