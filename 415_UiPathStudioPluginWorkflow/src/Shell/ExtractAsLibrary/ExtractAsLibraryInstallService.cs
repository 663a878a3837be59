/*
 * Adds or replaces one package reference in the current project and reports whether the install
 * took effect. It builds a reference list in which any existing reference with the same id is
 * swapped for the new build-only package, hands that list to a freshly created package operation
 * service on a thread-pool task, then reads the package back from the project's references. Any
 * exception is traced and turned into (false, null).
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Core.Services.Packaging;
using UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shell.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary
{
    /// <inheritdoc />
    internal class ExtractAsLibraryInstallService : IExtractAsLibraryInstallService
    {
        private readonly IProjectService _projectService;
        private readonly IBusyService _busyService;
        /// <summary>
        /// Invoked once per install, so each call gets its own update service instance.
        /// </summary>
        private readonly Func<IPackageOperationUpdateService> _packageOperationUpdateServiceFactory;

        public ExtractAsLibraryInstallService(
            IProjectService projectService,
            IBusyService busyService,
            Func<IPackageOperationUpdateService> packageOperationUpdateServiceFactory)
        {
            _projectService = projectService;
            _busyService = busyService;
            _packageOperationUpdateServiceFactory = packageOperationUpdateServiceFactory;
        }

        /// <inheritdoc />
        public async Task<(bool isExtracted, ProjectPackage updatedPackage)> InstallLibraryPackage(string packageName, string packageVersion)
        {
            try
            {
                var message = string.Format(strings.ExtractAsLibrary_InstallingPackage, packageName, packageVersion);
                using (_busyService.Begin(message))
                {
                    var package = new ProjectPackage
                    {
                        Id = packageName,
                        Version = packageVersion,
                        RuntimeBehavior = RuntimeBehavior.BuildOnly
                    };
                    // Dropping existing references with the same id first makes a version change
                    // replace the old reference instead of adding a second one; the sequence is
                    // lazy and is enumerated only by the operation.
                    var collectionPackages =
                        _projectService.CurrentProject.ReferencedPackages.Where(x => x.Id != package.Id).Concat(new[]
                        {
                            package
                        });
                    // The second element returned by the operation is discarded; only the nullable
                    // success flag is used.
                    var (success, _) = await Task.Run(async () => await _packageOperationUpdateServiceFactory().TryExecute(
                        collectionPackages,
                        default));
                    // Read after the operation so the returned package reflects the project's
                    // state once the install has run; it is null if no reference has this id.
                    var projectPackage = _projectService.CurrentProject.ReferencedPackages.FirstOrDefault(p => p.Id == package.Id);
                    // A null success flag counts as failure; a null projectPackage makes the
                    // IsValid comparison false, so it does not fail this check by itself.
                    if (success == null
                        || success.Value == false
                        || projectPackage?.IsValid == false)
                    {
                        return (false, projectPackage);
                    }

                    return (true, projectPackage);
                }
            }
            catch (Exception ex)
            {
                ex.Trace(nameof(InstallLibraryPackage));
                return (false, null);
            }
        }
    }
}
