/*
 * Keeps a project's entities stores and their generated assemblies in step by installing,
 * updating, uninstalling, restoring and repairing them. Public entry points save open documents
 * through the optional reloader, write the entities JSON through the serializer, pass compiler
 * parameters to the project service, and reload the project when its references change. Every
 * repair path goes through FixEntitiesAsync, which loads install parameters for each store,
 * registers the store in the project again, and returns only the parameters whose assembly is
 * absent. Setup forwards the project directory to the serializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Shared;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Entities.Models;

namespace UiPath.Studio.Entities.Services
{
    public sealed class EntitiesInstaller : IEntitiesInstaller, IEntitiesRestoreService
    {
        private readonly IEntitiesSerializer _entitiesSerializer;
        private readonly IEntitiesInstallerProjectService _entitiesProjecService;
        /// <summary>
        /// Optional; every use falls back to a completed task when it is null, so saves and reloads
        /// are then skipped.
        /// </summary>
        private readonly IProjectReloader _projectReloader;

        /// <summary>
        /// Raised only by the private InstallAsync, and only after the project service reports
        /// success.
        /// </summary>
        public event AsyncEventHandler<IEntitiesInstallParams> NewEntityInstalled;
        public event AsyncEventHandler<string> ServiceDocumentUninstalled;

        public EntitiesInstaller(IEntitiesSerializer entitiesSerializer, IEntitiesInstallerProjectService entitiesProjecService, IProjectReloader projectReloader = null)
        {
            _entitiesSerializer = entitiesSerializer;
            _entitiesProjecService = entitiesProjecService;
            _projectReloader = projectReloader;
        }

        public void Setup(string projectDirectory)
        {
            _entitiesSerializer.Setup(projectDirectory);
        }

        /// <summary>
        /// Returns entity installation parameters for the entities in the project
        /// whose assembly is missing.
        /// </summary>
        public async Task<IReadOnlyCollection<IEntitiesProjectInstallParams>> FixProjectEntitiesAsync(IWorkflowProject project)
        {
            // Turns each store whose assembly is missing into project install arguments; the list
            // is empty for a null project or when every assembly exists.
            return (await FixEntitiesAsync(project)).Select(CreateProjectInstallArgs).ToList();
        }

        /// <summary>
        /// Get a matching service document from the project.json
        /// </summary>
        public string GetMatchingServiceDocument(IWorkflowProject project)
        {
            if (project is null)
                return null;

            var entitiesStores = project.EntitiesStores;
            if (entitiesStores is null)
                return null;
            
            // Only the first store is considered; the result is null when the project has no
            // stores.
            return entitiesStores.FirstOrDefault()?.ServiceDocument;
        }

        /// <summary>
        /// Install entities stored in the install arguments.
        /// This will update the project.json and install the necessary assemblies.
        /// </summary>
        public async Task<bool> InstallAsync(IEntitiesInstallParams installParams, IEntitiesInstallParams oldInstallParams, CancellationToken ct = default)
        {
            // Open documents are saved before the entities JSON and project references are
            // changed.
            await (_projectReloader?.SaveDocumentsAsync() ?? Task.CompletedTask);
            // Checked before the new install runs, so it reflects the assembly of the previous
            // parameters.
            var hasAssembly = _entitiesSerializer.HasAssembly(oldInstallParams);
            if (!await InstallAsync(installParams, ct))
            {
                return false;
            }

            ct.ThrowIfCancellationRequested();
            // The reload and the deletion of the old installation run for a first install or a
            // changed reference. An update that keeps the same unique reference, with its assembly
            // present, skips both and keeps the installation.
            if (!hasAssembly || oldInstallParams?.UniqueReference != installParams.UniqueReference)
            {
                //If this is an install(not an update) we need a reload to updadte the project.json references but we should avoid it in any other case
                await (_projectReloader?.ReloadAsync(true) ?? Task.CompletedTask);
                _entitiesSerializer.DeleteInstallation(oldInstallParams);
            }

            return true;
        }

        /// <summary>
        /// Uninstall the service by removing its entities store from the project
        /// </summary>
        public async Task UninstallAsync(IWorkflowProject project, string serviceDocument)
        {
            if (project is null)
                return;

            await (_projectReloader?.SaveDocumentsAsync() ?? Task.CompletedTask);
            // The store is removed before the reload so the reloaded project no longer lists it.
            // The returned store is then handed to the serializer for deletion.
            var store = project.RemoveEntitiesStore(serviceDocument);
            await (_projectReloader?.ReloadAsync(true) ?? Task.CompletedTask);
            
            await _entitiesSerializer.DeleteAsync(project, store);

            // Subscribers are notified only after the serializer has deleted the stored files.
            await AsyncEventInvoker.SafeInvokeAsync(ServiceDocumentUninstalled, this, serviceDocument);
        }

        public async Task RestoreAsync(IWorkflowProject project, CancellationToken ct = default)
        {
            await FixBrokenInstallationAsync(project, ct);
        }

        public async Task RepairAsync(IWorkflowProject project, string serviceDocument, CancellationToken ct = default)
        {
            // Null when the serializer loads nothing or the assembly already exists. Either way,
            // the store has already been added back to the project.
            var repairParam = await FixEntitiesAsync(project, serviceDocument);
            if (repairParam is null)
            {
                return;
            }

            ct.ThrowIfCancellationRequested();
            // With null old parameters, oldInstallParams?.UniqueReference is null, so the reload
            // branch runs unless the new unique reference is also null.
            await InstallAsync(repairParam, null, ct);
        }

        public async Task RepairAllAsync(IWorkflowProject project, bool skipReload = false,
            CancellationToken ct = default)
        {
            await (_projectReloader?.SaveDocumentsAsync() ?? Task.CompletedTask);
            // Reloads only when at least one broken store was found and the caller did not ask to
            // skip it.
            if ((await FixBrokenInstallationAsync(project, ct)) && !skipReload)
            {
                await (_projectReloader?.ReloadAsync(true) ?? Task.CompletedTask);
            }
        }


        /// <summary>
        /// This method should be called on project deletion so stored entities which are no longer used can be removed
        /// </summary>
        public void Cleanup(IWorkflowProject project)
        {
            _entitiesSerializer.Cleanup(project);
        }

        private async Task<bool> FixBrokenInstallationAsync(IWorkflowProject project, CancellationToken ct)
        {
            if (project is null)
                return false;

            var repairParams = await FixEntitiesAsync(project);
            // False when every store already has its assembly, which lets RepairAllAsync avoid a
            // reload.
            if (repairParams.Count == 0)
                return false;

            var installations = await FixEntitiesAsync(project);
            foreach (var arg in installations)
            {
                ct.ThrowIfCancellationRequested();
                // Uses the private overload, so there is no per-item save or reload. The boolean
                // result of each install is not collected.
                await InstallAsync(arg, ct);
            }
            return true;
        }

        private async Task<IReadOnlyCollection<IEntitiesInstallParams>> FixEntitiesAsync(IWorkflowProject project)
        {
            if (project is null)
                return Array.Empty<IEntitiesInstallParams>();

            var result = new List<IEntitiesInstallParams>();
            // Copied to a list because each FixEntitiesAsync call adds a store to the project
            // while the loop runs.
            foreach (var entitiesStore in project.EntitiesStores.ToList())
            {
                var repairParams = await FixEntitiesAsync(project, entitiesStore.ServiceDocument);
                if (repairParams != null)
                {
                    result.Add(repairParams);
                }
            }

            return result;

        }

        private async Task<IEntitiesInstallParams> FixEntitiesAsync(IWorkflowProject project, string serviceDocument)
        {
            var result = await _entitiesSerializer.LoadInstallParamsAsync(project, serviceDocument);
            if (result == null)
            {
                return null;
            }
            // Registered even when the assembly exists, so loading the parameters always restores
            // the project's store entry.
            project.AddEntitiesStore(result.AsProjectEntitiesStoreData());
            if (_entitiesSerializer.HasAssembly(result))
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Writes the entities JSON, builds the project install arguments and asks the project
        /// service to install them. It returns false for a parameter set with no project, or when
        /// the service fails. No event is raised in that case.
        /// </summary>
        private async Task<bool> InstallAsync(IEntitiesInstallParams installParams, CancellationToken ct = default)
        {
            if (installParams.Project is null)
                return false;

            await _entitiesSerializer.SaveEntitiesJson(installParams);

            ct.ThrowIfCancellationRequested();
            var args = CreateProjectInstallArgs(installParams);
            if (!await _entitiesProjecService.InstallAsync(args, ct))
            {
                return false;
            }
            
            await AsyncEventInvoker.SafeInvokeAsync(NewEntityInstalled, this, installParams);

            return true;
        }


        /// <summary>
        /// Copies the path, reference and service document as they are; compiler parameters come
        /// from GetCompilerParams on the install parameters.
        /// </summary>
        private IEntitiesProjectInstallParams CreateProjectInstallArgs(IEntitiesInstallParams installParams)
        {
            return new EntitiesProjectInstallParams
            {
                DataPath = installParams.DataPath,
                UniqueReference = installParams.UniqueReference,
                ServiceDocument = installParams.ServiceDocument,
                CompilerParams = installParams.GetCompilerParams()
            };
        }
    }
}
