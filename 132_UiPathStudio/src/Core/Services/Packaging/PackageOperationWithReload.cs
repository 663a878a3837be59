/*
 * Applies a package change to the open project and reloads it when needed. Reload runs on the
 * dispatcher inside a busy scope. It stops early when new packages are given and match the current
 * references. Otherwise it merges the request, writes and saves the new references, and compares
 * the assembly sets of the old and new packages. That comparison decides between a full project
 * reload and a dependencies-changed notification. Dirty documents are captured in a shared field
 * before the reload and saved again after it.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.Studio.Core.CommonServices;
using UiPath.Studio.Core.CommonServices.Packaging;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Packaging;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using ProjectPackage = UiPath.Studio.Contracts.Packaging.ProjectPackage;
using UiPath.Shared;

namespace UiPath.Studio.Core.Services.Packaging
{
    public abstract class PackageOperationWithReload : PackageOperationBase
    {
        protected readonly IProjectService _projectService;
        protected readonly IDocumentService _documentService;
        /// <summary>
        /// Holds the documents that were dirty when a reload was decided. It is set in
        /// PreReloadCheck and read by TrySaveDirtyDocuments, which filters it by IsDirty again. It
        /// starts empty, so a save attempt before any reload does nothing.
        /// </summary>
        private IEnumerable<IDocument> _dirtyDocumentList = Enumerable.Empty<IDocument>();
        private readonly IProjectUIService _projectUiService;

        public PackageOperationWithReload(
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
            IPackageDependenciesService packageDependenciesService,
            ITelemetryProvider telemetryProvider)
            : base(new ProjectPackageOperationBehavior(projectService.CurrentProject), packageManager, outputLoggerService, feedService, fileSystem, busyService, dispatcherService, messageBoxService, packagesLicensesValidator, packageDependenciesService, telemetryProvider)
        {
            _projectService = projectService;
            _documentService = documentService;
            _projectUiService = projectUiService;
            // Captured once here, so this operation keeps working on the project that was current
            // at construction even if the service's current project changes later.
            Project = _projectService.CurrentProject;
        }

        public IProject Project { get; }

        /// <summary>
        /// Reload the project.
        /// </summary>
        protected async Task Reload(IEnumerable<ProjectPackage> newPackages, IEnumerable<ProjectPackage> installRequest = null)
        {
            await DispatcherService.InvokeAsync(async () =>
            {
                using (BusyService.Begin(string.Format(Studio.Core.LocalizationResources.strings.PackageOperation_ProjectReload, Project.DisplayName)))
                {
                    // Snapshot taken before the references change; it is the baseline for the
                    // assembly comparison and for the dependencies-changed notification.
                    var preSavePackages = Project.ReferencedPackages.ToList();

                    if (newPackages != null && !NeedsSaveCheck(Project.ReferencedPackages, newPackages))
                    {
                        return;
                    }

                    // When no install request is given, the current references are the base that
                    // GetResult combines with newPackages.
                    var result = GetResult(installRequest ?? Project.ReferencedPackages, newPackages);

                    // UpdateReferences restores the old lists and rethrows if saving fails, so a
                    // failure here ends Reload before any reload check.
                    await UpdateReferences(result, _context.AllRestoredPackages);

                    // The project reloads only when the set of assemblies differs; otherwise
                    // listeners are told the dependencies changed, with the old package list
                    // passed.
                    if (await PreReloadCheck(preSavePackages, newPackages))
                    {
                        await DoReload();
                    }
                    else
                    {
                        ProjectServiceBase.TriggerDependenciesChanged(_projectService, preSavePackages);
                    }
                }
            });
        }

        /// <summary>
        /// Check if we need to save changes => causing a reload.
        /// </summary>
        protected bool NeedsSaveCheck(IEnumerable<ProjectPackage> oldPackages, IEnumerable<ProjectPackage> newPackages)
        {
            // Both lists are sorted by Id so order does not matter. For example, old [A 1.0, B
            // 2.0] and new [B 2.0, A 1.1] line up as A with A and B with B, and the A version
            // mismatch returns true.
            var oldPackagesSorted = oldPackages
                .OrderBy(o => o.Id)
                .ToList();

            var newPackagesSorted = newPackages
                .OrderBy(n => n.Id)
                .ToList();

            // A differing count means a package was added or removed, so a save is needed without
            // comparing entries.
            if (oldPackagesSorted.Count != newPackagesSorted.Count)
            {
                return true;
            }

            for (var index = 0; index < oldPackagesSorted.Count; index++)
            {
                var oldPackage = oldPackagesSorted[index];
                var newPackage = newPackagesSorted[index];

                if (!string.Equals(oldPackage.Id, newPackage.Id, Comparison)
                    || !VersionEquals(oldPackage.Version, newPackage.Version)
                    || oldPackage.RuntimeBehavior != newPackage.RuntimeBehavior
                    || oldPackage.IsValid != newPackage.IsValid)
                {
                    return true;
                }
            }

            return false;
        }


        private async Task<bool> PreReloadCheck(IEnumerable<ProjectPackage> oldPackages, IEnumerable<ProjectPackage> newPackages)
        {
            var reload = false;
            // With both lists empty, reload stays false and no documents are touched.
            if (oldPackages.Any() || newPackages.Any())
            {
                // Assemblies are deduplicated and sorted, so a shared assembly or a different
                // listing order does not force a reload; {X, Y} against {Y, X} compares equal.
                var assemblies = oldPackages.SelectMany(op => op.Assemblies).Distinct().OrderBy(a => a).ToList();
                var newAssemblies = newPackages.SelectMany(op => op.Assemblies).Distinct().OrderBy(a => a).ToList();
                if (assemblies.Count != newAssemblies.Count)
                {
                    reload = true;
                }
                else
                {
                    reload = false;
                    for (int i = 0; i < assemblies.Count; i++)
                    {
                        if (assemblies[i] != newAssemblies[i])
                        {
                            reload = true;
                            break;
                        }
                    }
                }
            }

            if (!reload) return false;
            // ToArray freezes the set of dirty documents now, before the reload, so the same
            // documents can be retried after it.
            _dirtyDocumentList = _documentService.Documents.Where(d => d.IsDirty).ToArray();
            if (!_dirtyDocumentList.Any())
            {
                return true;
            }

            await TrySaveDirtyDocuments();

            return true;
        }

        private async Task DoReload()
        {
            try
            {
                await _projectService.ReloadCurrentProject(false);

            }
            finally
            {
                // Runs even if the reload throws, so captured documents that are still dirty get
                // another save attempt.
                await TrySaveDirtyDocuments();
            }
        }

        private async Task TrySaveDirtyDocuments()
        {
            // Filtering by IsDirty again skips documents already saved by an earlier attempt.
            var dirtyDocuments = _dirtyDocumentList.Where(d => d.IsDirty).ToArray();
            foreach (var dirtyDocument in dirtyDocuments)
            {
                try
                {
                    await _documentService.SaveAsync(dirtyDocument);
                }
                catch (Exception e)
                {
                    // Failures are traced and swallowed, so one document that cannot be saved does
                    // not stop the rest or the reload.
                    e.Trace();
                }
            }
        }

        /// <summary>
        /// Update references in the project.
        /// </summary>
        private async Task UpdateReferences(IEnumerable<ProjectPackage> mergeResult, IEnumerable<ProjectPackage> allPackages)
        {
            IList<ProjectPackage> packagesBackup = Project.ReferencedPackages.ToList();
            IList<ProjectPackage> allBackup = Project.AllPackages.ToList();
            // References change in memory before saving; if SaveAsync throws, the backups restore
            // both lists and the exception goes on to the caller.
            Project.SetReferences(mergeResult);
            Project.SetInstalledPackages(allPackages);
            try
            {
                await _projectService.SaveAsync(Project);
            }
            catch
            {
                Project.SetReferences(packagesBackup);
                Project.SetInstalledPackages(allBackup);
                throw;
            }
        }

        protected async Task RefreshProjectUI()
        {
            // The UI refresh is routed through the dispatcher service, as Reload is.
            await _dispatcherService.InvokeAsync(() =>
            {
                return _projectUiService.RefreshAsync();
            });
        }
    }
}
