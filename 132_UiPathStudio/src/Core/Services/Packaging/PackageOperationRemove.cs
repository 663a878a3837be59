/*
 * Removes one package reference by building the requested-package list without it, installing that
 * smaller set, and reloading the project if installation goes ahead. The constructor fills the
 * shared _context from the current project. Execute then repeats AttemptInstall while the context
 * asks for a retry and cancellation is not requested. It stops early when the context says not to
 * continue, and otherwise reloads with the restored and requested lists before refreshing the
 * project UI.
 */
namespace UiPath.Studio.Core.Services.Packaging
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using Contracts;
    using Contracts.Desktop;
    using Contracts.Desktop.MVVM;

    using PackageExplorer.Core.Services.Interfaces;

    using System.IO.Abstractions;
    using System.Threading;

    using UiPath.Studio.Core.LocalizationResources;

    internal class PackageOperationRemove : PackageOperationWithReload
    {
        public PackageOperationRemove(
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
            string packageToRemove,
            Analytics.Contracts.ITelemetryProvider telemetryProvider)
            : base(packageManager, outputLoggerService, feedService, projectService, documentService, messageBoxService, dispatcherService, fileSystem, busyService, packagesLicensesValidator, projectUiService, packageDependenciesService, telemetryProvider)
        {
            // Ids are matched with the inherited Comparison. If nothing matches packageToRemove,
            // the result holds every reference. ToList makes the request a separate list from the
            // project's own collection.
            _context.RequestedPackages = projectService.CurrentProject.ReferencedPackages.Where(pp => !string.Equals(packageToRemove, pp.Id, Comparison)).ToList();
        }

        public async Task Execute(CancellationToken cancellationToken)
        {
            // The busy message covers all retries and the reload. It ends when the scope is
            // disposed, including on an early return or an exception.
            using (BusyService.Begin(strings.PackageOperation_RemoveReference))
            {
                do
                {
                    // Cancellation only stops further retries; an attempt that is already running
                    // receives the token itself.
                    await AttemptInstall(cancellationToken);
                }
                while (_context.Retry && !cancellationToken.IsCancellationRequested);

                // When the context says not to continue, the method returns without reloading and
                // without refreshing the UI.
                if (!_context.ContinueInstallation)
                {
                    return;
                }

                await Reload(_context.RestoredRequestedPackages, _context.RequestedPackages);
            }

            // This runs after the busy scope has closed, so the UI refresh is not shown under the
            // busy message.
            await RefreshProjectUI();
        }
    }
}
