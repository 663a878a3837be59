/*
 * Migrates a workflow project to the Windows target framework, either in place or as a copy at a
 * new path. MigrateAsync validates Legacy projects first and then starts telemetry.
 * MigrateFilesAsync copies the folder when needed, rewrites every XAML file under the new path,
 * and updates and saves the project with re-resolved package versions. The project is then
 * reloaded or closed and reopened, and the workflows are cleaned up or validated before telemetry
 * is closed. Protected virtual steps let subclasses replace the reload, open, file and dependency
 * stages.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.FileSystem;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.FileSystem;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.ProjectCleanup;
using UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Models;
using UiPath.Studio.Shared;
using UiPath.Studio.App.Desktop.Commands;
using UiPath.Studio.Entities.Services;
using IWorkflowProjectModel = UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces.IWorkflowProjectModel;

namespace UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Services;

internal class ProjectMigrationService : IProjectMigrationService
{
    protected const TargetFramework NewTargetFramework = TargetFramework.Windows;
    protected readonly IMigratedPackageVersionResolver _packageVersionResolver;
    protected readonly IWorkflowTargetFrameworkMigration _workflowTargetFrameworkMigration;
    protected readonly IProjectReloader _projectReloader;
    protected readonly IProjectService _projectService;
    protected readonly IWorkflowsCleanupService _workflowsCleanupService;
    protected readonly IOpenCloseCommandsService _openCloseCommandsService;
    protected readonly IBusyService _busyService;
    protected readonly IExtendedFileSystemWrapper _fileSystemWrapper;
    protected readonly IFileSystem _fileSystem;
    protected readonly IMigrationTelemetryService _migrationTelemetryService;

    public ProjectMigrationService(
        IMigratedPackageVersionResolver packageVersionResolver,
        IWorkflowTargetFrameworkMigration workflowTargetFrameworkMigration,
        IProjectReloader projectReloader,
        IProjectService projectService,
        IWorkflowsCleanupService workflowsCleanupService,
        IMigrationTelemetryService migrationTelemetryService,
        IOpenCloseCommandsService openCloseCommandsService,
        IBusyService busyService,
        IExtendedFileSystemWrapper fileSystemWrapper,
        IFileSystem fileSystem)
    {
        _packageVersionResolver        = packageVersionResolver;
        _workflowTargetFrameworkMigration                    = workflowTargetFrameworkMigration;
        _projectReloader   = projectReloader;
        _projectService                   = projectService;
        _workflowsCleanupService                   = workflowsCleanupService;
        _openCloseCommandsService     = openCloseCommandsService;
        _busyService                  = busyService;
        _fileSystemWrapper                  = fileSystemWrapper;
        _fileSystem                    = fileSystem;
        _migrationTelemetryService    = migrationTelemetryService;

        // The injected resolver is configured here, so every search it runs for this service
        // targets Windows with stable versions only.
        _packageVersionResolver.NewTargetFramework                = NewTargetFramework;
        _packageVersionResolver.IsPrereleaseIncluded              = false;
    }

    public async Task<string> MigrateAsync(IMigratedProject migratedProject, CancellationToken cancellationToken = default)
    {
        // Only Legacy projects are validated up front; for any other framework validationResult
        // stays null, and both checks below pass through.
        var validationResult = migratedProject.OriginalProject.TargetFramework == TargetFramework.Legacy
            ? await _workflowsCleanupService.ValidateWorkflowsAsync(true)
            : null;

        if (validationResult is { ValidationOperationStatus: ValidationOperationStatus.Cancelled })
        {
            // A cancelled validation returns null, the same value a successful migration returns,
            // and telemetry is never started.
            return null;
        }

        if (validationResult != null && validationResult.ValidationOperationStatus != ValidationOperationStatus.Success)
        {
            return LocalizationResources.strings.MigrateProject_ValidationFailed;
        }

        // Captured before migrating, because MigrateProjectAsync switches the project's target
        // framework to Windows.
        var cleanup = migratedProject.OriginalProject.TargetFramework == TargetFramework.Legacy;

        _migrationTelemetryService.Start();

        // Cleared only when the migration throws. In that case the finally block skips cleanup and
        // validation but still closes telemetry. An error string returned from reload or open
        // still counts as success.
        var migrationSucceeded = true;
        try
        {
            try
            {
                var originalTargetFramework = migratedProject.OriginalProject.TargetFramework;
                // The busy indicator is declared inside the inner try, so it is disposed before
                // the finally block runs cleanup.
                using var scope = _busyService.Begin(LocalizationResources.strings.MigrateWorkflows_Migrating);

                await MigrateFilesAsync(migratedProject, cancellationToken);

                string error;
                if (migratedProject.OverwriteInitialProject)
                {
                    error = await ReloadMigratedProjectAsync(migratedProject, originalTargetFramework);
                }
                else
                {
                    error = await OpenNewMigratedProjectAsync(migratedProject, originalTargetFramework);
                }

                return error;
            }
            catch
            {
                migrationSucceeded = false;
                throw;
            }
        }
        finally
        {
            ValidationOperationResult result = null;
            if (migrationSucceeded)
            {
                // Legacy projects get workflow cleanup and all others are validated again; either
                // result decides whether telemetry records an error.
                result = cleanup
                    ? await _workflowsCleanupService.CleanupWorkflowsAsync()
                    : await _workflowsCleanupService.ValidateWorkflowsAsync(true);
            }

            await _migrationTelemetryService.FinishAsync(result);
        }
    }

    protected virtual async Task<string> ReloadMigratedProjectAsync(IMigratedProject migratedProject, TargetFramework originalFramework)
    {
        await _projectReloader.ReloadAsync(true, true);
        // Null signals that reloading produced no error.
        return null;
    }

    protected virtual async Task MigrateFilesAsync(IMigratedProject migratedProject, CancellationToken cancellationToken)
    {
        var originalProject = migratedProject.OriginalProject;
        var oldPath = _fileSystem.Path.GetDirectoryName(originalProject.FilePath);

        // The folder is copied only for a new project. The workflow step then reads XAML from
        // NewPath, so the copy must come first.
        if (!migratedProject.OverwriteInitialProject)
        {
            await CopyAsync(oldPath, migratedProject.NewPath);
        }

        await MigrateWorkflowsAsync(migratedProject);
        await MigrateProjectAsync(migratedProject, cancellationToken);
    }

    protected virtual async Task<string> OpenNewMigratedProjectAsync(IMigratedProject migratedProject, TargetFramework originalFramework)
    {
        if (await _openCloseCommandsService.TryCloseCurrentProject())
        {
            // By now MigrateProjectAsync has pointed OriginalProject.FilePath at project.json
            // under NewPath, so this opens the migrated copy, not the source.
            await _openCloseCommandsService.OpenProjectAsync(new OpenInformation
            {
                Path = migratedProject.OriginalProject.FilePath
            });

            return null;
        }
        
        // Returned when the current project could not be closed; in that case the migrated copy is
        // not opened.
        return LocalizationResources.strings.MigrateProject_OpenFailed;
    }

    private async Task MigrateProjectAsync(IMigratedProject migratedProject, CancellationToken cancellationToken)
    {
        var originalProject = migratedProject.OriginalProject;
        var newDependencies = await GetNewProjectDependencies(originalProject, cancellationToken);

        //Include the added user dependencies
        if (migratedProject.AddedDependencies != null)
        {
            // Keyed by package id; ToDictionary throws if the resolved list holds the same id
            // twice.
            var packages = newDependencies.ToDictionary(p => p.Id);
            foreach (var package in migratedProject.AddedDependencies)
            {
                // A user-added package replaces the resolved one when its id is new or its version
                // compares higher. Example: resolved 1.2.9 and added 1.3.0 gives 1.3.0, while
                // added 1.2.0 keeps 1.2.9.
                if (!packages.ContainsKey(package.Id) || VersionComparer.Compare(packages[package.Id].Version, package.Version) < 0)
                {
                    packages[package.Id] = package;
                }
            }

            newDependencies = packages.Values;
        }

        if (originalProject.TargetFramework == TargetFramework.Portable
            && originalProject is IWorkflowProjectModel { RuntimeOptions: { } portableRuntimeOptions })
        {
            // Portable projects that expose runtime options are flagged as requiring user
            // interaction before they are switched to Windows.
            portableRuntimeOptions.RequiresUserInteraction = true;
        }

        originalProject.SetTargetFramework(TargetFramework.Windows, newDependencies);
        originalProject.Rename(migratedProject.NewDisplayName);
        originalProject.Description = migratedProject.NewDescription;
        // Repointing FilePath makes the save and any later open use the new location.
        originalProject.FilePath    = _fileSystem.Path.Combine(migratedProject.NewPath, "project.json");

        if (migratedProject.OverwriteInitialProject)
        {
            // In place, project.json is passed to BeginEditAsync before saving, just as each XAML
            // file is in MigrateWorkflowsAsync.
            await _fileSystemWrapper.BeginEditAsync(originalProject.FilePath);
        }

        // Saves the project service's current project, not the originalProject reference.
        await _projectService.SaveAsync(_projectService.CurrentProject);
    }

    protected virtual async Task<IEnumerable<ProjectPackage>> GetNewProjectDependencies(IProject originalProject, CancellationToken cancellationToken)
    {
        // Portable projects keep their references as they are; any other framework has each
        // package re-resolved for Windows.
        var newDependencies = originalProject.TargetFramework == TargetFramework.Portable ?
            originalProject.ReferencedPackages :
            await _packageVersionResolver.RetrieveCompatiblePackagesAsync(originalProject.ReferencedPackages, cancellationToken);

        return newDependencies;
    }

    private async Task MigrateWorkflowsAsync(IMigratedProject migratedProject)
    {
        var originalTargetFramework = migratedProject.OriginalProject.TargetFramework;
        // Every .xaml file under NewPath, in all subfolders, is rewritten, with Windows as the
        // current framework and the project's original framework as the referenced one.
        var files          = _fileSystem.Directory.GetFiles(migratedProject.NewPath, "*.xaml", System.IO.SearchOption.AllDirectories);
        foreach (var filePath in
                         files)
        {
            if (migratedProject.OverwriteInitialProject)
            {
                await _fileSystemWrapper.BeginEditAsync(filePath);
            }

            _workflowTargetFrameworkMigration.Migrate(filePath, TargetFramework.Windows, originalTargetFramework);
        }
    }

    private async Task CopyAsync(string source, string destination)
    {
        if (_fileSystem.Directory.Exists(destination))
        {
            // An existing destination is deleted with all its contents, so no files from an
            // earlier copy can remain.
            _fileSystem.Directory.Delete(destination, true);
        }

        CopyDirectory(source, destination);
    }

    private void CopyDirectory(string source, string destination)
    {
        // Copies recursively: files at this level first, overwriting existing ones, then each
        // subfolder under the same name. An empty source still creates the destination folder.
        var dir = _fileSystem.DirectoryInfo.FromDirectoryName(source);

        if (!_fileSystem.Directory.Exists(destination))
        {
            _fileSystem.Directory.CreateDirectory(destination);
        }

        foreach (var file in dir.GetFiles())
        {
            var targetFilePath = _fileSystem.Path.Combine(destination, file.Name);
            file.CopyTo(targetFilePath, true);
            // Copies lose the read-only attribute, so the later workflow and project steps can
            // write to them.
            _fileSystem.ClearFlag(targetFilePath, System.IO.FileAttributes.ReadOnly);
        }

        foreach (var subDir in dir.GetDirectories())
        {
            var newDestinationDir = _fileSystem.Path.Combine(destination, subDir.Name);
            CopyDirectory(subDir.FullName, newDestinationDir);
        }
    }
}
