using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Shared;
using UiPath.Studio.Entities.Models;

namespace UiPath.Studio.Entities.Services
{
    public interface IEntitiesInstaller
    {
        event AsyncEventHandler<IEntitiesInstallParams> NewEntityInstalled;
        event AsyncEventHandler<string> ServiceDocumentUninstalled;

        void Setup(string projectDirectory);
        Task<IReadOnlyCollection<IEntitiesProjectInstallParams>> FixProjectEntitiesAsync(IWorkflowProject project);
        string GetMatchingServiceDocument(IWorkflowProject project);
        Task<bool> InstallAsync(IEntitiesInstallParams installParams, IEntitiesInstallParams oldInstallParams, CancellationToken ct = default);
        Task UninstallAsync(IWorkflowProject project, string serviceDocument);
        void Cleanup(IWorkflowProject project);
    }

    public interface IEntitiesRestoreService
    {
        Task RestoreAsync(IWorkflowProject project, CancellationToken ct = default);
        Task RepairAsync(IWorkflowProject project, string serviceDocument, CancellationToken ct = default);
        Task RepairAllAsync(IWorkflowProject project, bool skipReload = false, CancellationToken ct = default);
    }

    /// <summary>
    /// Keeps the saved entities definitions and the installed assemblies of a project.
    /// </summary>
    public interface IEntitiesSerializer
    {
        void Setup(string projectDirectory);
        Task SaveEntitiesJson(IEntitiesInstallParams installParams);
        /// <summary>
        /// Null when the project holds no saved definition for the service document.
        /// </summary>
        Task<IEntitiesInstallParams> LoadInstallParamsAsync(IWorkflowProject project, string serviceDocument);
        bool HasAssembly(IEntitiesInstallParams installParams);
        void DeleteInstallation(IEntitiesInstallParams installParams);
        Task DeleteAsync(IWorkflowProject project, ProjectEntitiesStoreData store);
        void Cleanup(IWorkflowProject project);
    }

    /// <summary>
    /// Installs the entities assembly in the project process.
    /// </summary>
    public interface IEntitiesInstallerProjectService
    {
        Task<bool> InstallAsync(IEntitiesProjectInstallParams installParams, CancellationToken ct = default);
    }
}
