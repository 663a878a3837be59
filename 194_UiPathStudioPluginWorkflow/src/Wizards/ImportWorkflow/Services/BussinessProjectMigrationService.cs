/*
 * Migrates a project into the business profile by hooking into steps of ProjectMigrationService.
 * During file migration it marks the project's design options as Business. After the base file
 * copy, it adds template files that the project does not already have. It adds the Excel
 * activities package to the dependencies when the package is missing. After the project is
 * reloaded or reopened, it waits for an active document, adds the default workspace, saves, and
 * reopens the project if the workspace service asks for it. Template lookups prefer the Windows
 * variant of the business template.
 */
using System.IO;
using System.IO.Abstractions;
using System.Runtime.CompilerServices;
using System.Threading;
using UiPath.Project.ProjectData;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.CSharp;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.ProjectCleanup;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;
using UiPath.Studio.App.FileSystem;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.FileSystem;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Contracts.Project;
using UiPath.Studio.App.Desktop.Commands;
using UiPath.Studio.Entities.Services;
using IWorkflowProjectModel = UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces.IWorkflowProjectModel;

namespace UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Services
{
    internal sealed class BussinessProjectMigrationService : ProjectMigrationService
    {
        private const string ExcelDependency = "UiPath.Excel.Activities";
        /// <summary>
        /// Used only when the business template gives no Excel dependency of its own.
        /// </summary>
        private const string DefaultExcelVersion = "2.20.2";
        private const string BussinessTemplateId = "BusinessProcessTemplate";
        private const string GlobalHandlerX = "GlobalHandlerX.xaml";
        private const string RuntimeErrorTemplate = "RuntimeExecutionError_Template.html";
        private const string ProjectNotebook_ja = "Project_Notebook.ja.xlsx";
        private const string ProjectNotebook = "Project_Notebook.xlsx";

        private readonly IWorkspaceService _workspaceService;
        private readonly ITemplateService _templateService;
        private readonly IPathConstants _pathConstants;
        private readonly IDocumentService _documentService;

        public BussinessProjectMigrationService(
           IMigratedPackageVersionResolver packageVersionResolver,
           IWorkflowTargetFrameworkMigration workflowTargetFrameworkMigration,
           IProjectReloader projectReloader,
           IProjectService projectService,
           IWorkflowsCleanupService workflowsCleanupService,
           IMigrationTelemetryService migrationTelemetryService,
           IOpenCloseCommandsService openCloseCommandsService,
           IBusyService busyService,
           IExtendedFileSystemWrapper fileSystemWrapper,
           IFileSystem fileSystem,
           Func<IWorkspaceService> workspaceServiceFactory,
           ITemplateService templateService,
           IPathConstants pathConstants,
           IDocumentService documentService
            ) : base(packageVersionResolver, workflowTargetFrameworkMigration, projectReloader, projectService, workflowsCleanupService,
                  migrationTelemetryService, openCloseCommandsService, busyService, fileSystemWrapper, fileSystem)
        {
            // The workspace service comes from a factory that is called once here and then kept
            // for the life of this service.
            _workspaceService = workspaceServiceFactory();
            _templateService = templateService;
            _pathConstants = pathConstants;
            _documentService = documentService;
        }

        protected override async Task<string> ReloadMigratedProjectAsync(IMigratedProject migratedProject, TargetFramework originalFramework)
        {
            // The rewritten project is saved and read again from disk, as the base class does; the
            // workspace is added only after reloading.
            await _projectReloader.ReloadAsync(true, true);
            // Returns null to mean no error; OpenNewMigratedProjectAsync returns a message string
            // when it fails.
            await AddDefaultWorkspaceAsync(migratedProject, originalFramework);
            return null;
        }

        protected override async Task<IEnumerable<ProjectPackage>> GetNewProjectDependencies(IProject originalProject, CancellationToken cancellationToken)
        {
            var originalDependencies = await base.GetNewProjectDependencies(originalProject, cancellationToken);
            return await AddMandatoryDependencies(originalDependencies);
        }

        protected override async Task MigrateFilesAsync(IMigratedProject migratedProject, CancellationToken cancellationToken)
        {
            // The framework is read before the base migration runs, so AddMandatoryFilesAsync
            // decides based on the value read at that point.
            var originalFramework = migratedProject.OriginalProject.TargetFramework;
            var modernProject = migratedProject.OriginalProject as IWorkflowProjectModel;
            // The profile is changed only for projects that expose IWorkflowProjectModel with
            // non-null design options; other projects migrate without it.
            if (modernProject != null)
            {
                var designOptions = modernProject.DesignOptions;
                if (designOptions != null)
                {
                    designOptions.ProjectProfile = ProjectProfile.Business;
                }
            }
            await base.MigrateFilesAsync(migratedProject, cancellationToken);
            await AddMandatoryFilesAsync(migratedProject, originalFramework);
        }

        protected override async Task<string> OpenNewMigratedProjectAsync(IMigratedProject migratedProject, TargetFramework originalFramework)
        {
            // The project is reopened from OriginalProject.FilePath; if closing the current
            // project is refused, the workspace step is skipped and the open-failed message is
            // returned.
            if(await CloseAndReopenMigratedProject(migratedProject))
            {
                await AddDefaultWorkspaceAsync(migratedProject, originalFramework);
                return null;
            }
            return LocalizationResources.strings.MigrateProject_OpenFailed;
        }

        private async Task<bool> CloseAndReopenMigratedProject(IMigratedProject migratedProject)
        {
            if (await _openCloseCommandsService.TryCloseCurrentProject())
            {
                var info = new OpenInformation
                {
                    Path = migratedProject.OriginalProject.FilePath,
                    Options = new ProjectOpenOptions(false)
                    {
                        SkipValidation = true
                    }
                };
                // Validation is skipped when reopening, and the method returns true once the open
                // call finishes, whatever that call did.
                await _openCloseCommandsService.OpenProjectAsync(info);
                return true;
            }
            return false;

        }

        private async Task AddDefaultWorkspaceAsync(IMigratedProject migratedProject, TargetFramework originalFramework)
        {
            // The workspace is added only once an active document exists, or once the wait gives
            // up.
            await WaitForDesignerToLoadAsync();
            var needReload = await _workspaceService.AddDefaultWorkspaceAsync();
            await _documentService.SaveAsync(_documentService.ActiveDocument);
            if (needReload)
            {
                // The result of this second close and reopen is ignored, so a refused close here
                // ends the method without an error.
                await CloseAndReopenMigratedProject(migratedProject);
            }
        }

        private async Task WaitForDesignerToLoadAsync()
        {
            // The event is disposed when the method ends, after the finally block has already
            // unsubscribed the handler.
            using var docChanged = new ManualResetEventSlim(false);
            AsyncEventHandler<ChangeEventArgs<IDocument>> docChangedHandler = default;
            try
            {
                docChangedHandler = async (sender, e) => docChanged.Set();
                // Subscribing before checking ActiveDocument means that a document which becomes
                // active between the check and the wait still releases the wait.
                _documentService.ActiveDocumentChanged += docChangedHandler;
                if (_documentService.ActiveDocument == null)
                {
                    // The blocking wait runs on a thread-pool thread and lasts at most 3 × 60 ×
                    // 1000 = 180000 ms; on timeout, the method returns as if the designer had
                    // loaded.
                    await Task.Run(() => docChanged.Wait(3 /* minutes */ * 60 * 1000));
                }
            }
            catch
            {
            }
            finally
            {
                _documentService.ActiveDocumentChanged -= docChangedHandler;
            }
        }

        private async Task<IEnumerable<ProjectPackage>> AddMandatoryDependencies(IEnumerable<ProjectPackage> originalDependencies)
        {
            // If the project already references the Excel package at any version, the list is
            // returned unchanged.
            if (originalDependencies.Any(x => x.Id == ExcelDependency))
            {
                return originalDependencies;
            }

            var dependencies = new List<ProjectPackage>();
            // The template's own Excel entry is preferred. The fallback is the default version
            // with isolated runtime behavior, used when there is no Windows template, no
            // predefined dependencies, or no Excel entry among them.
            if (GetBusinessTemplate() is not ProjectTemplate { PredefinedDependencies: { } previewDependencies }
                || previewDependencies.FirstOrDefault(x => x.Id == ExcelDependency) is not { } excelDependency)
            {
                excelDependency = new ProjectPackage(ExcelDependency, DefaultExcelVersion, RuntimeBehavior.Isolated);
            }

            dependencies.Add(excelDependency);
            return originalDependencies.Union(dependencies);
        }

        private async Task AddMandatoryFilesAsync(IMigratedProject migratedProject, TargetFramework originalFramework)
        {
            // Nothing is copied when there is no Windows business template or when the original
            // framework is Legacy.
            if (GetBusinessTemplate() is not { } template
                || GetBusinessFilesToCopy(originalFramework) is not { } filesToCopy)
            {
                return;
            }
            var folderPath = template.GetSourceFolderPath(_fileSystem, _pathConstants);
            var sourceFilesInfo = _fileSystem.DirectoryInfo.FromDirectoryName(folderPath).GetFiles();

            foreach (var sourceFile in sourceFilesInfo)
            {
                // Only files named in the list are copied from the template folder; any other
                // template files are ignored.
                if (!filesToCopy.Contains(sourceFile.Name))
                {
                    continue;
                }

                var destinationPath = _fileSystem.Path.Combine(migratedProject.NewPath, sourceFile.Name);
                // Existing files are never overwritten. For example, a project that already has
                // GlobalHandlerX.xaml keeps its own copy.
                if (_fileSystem.File.Exists(destinationPath))
                {
                    continue;
                }

                sourceFile.CopyTo(destinationPath);
                // Template files may be read-only, so the flag is cleared on each copy to leave it
                // editable in the project.
                _fileSystem.ClearFlag(destinationPath, FileAttributes.ReadOnly);
            }
        }

        private IProjectTemplate GetBusinessTemplate()
        {
            var template = _templateService.GetTemplate<IProjectTemplate>(BussinessTemplateId);
            // A template that already targets Windows is used directly; otherwise the Windows
            // member of its group is used, or null when there is none.
            return template is { TargetFramework: TargetFramework.Windows }
                ? template
                : (template as ProjectTemplate)?.Group?.FirstOrDefault(x => x.TargetFramework == TargetFramework.Windows);
        }

        private static List<string> GetBusinessFilesToCopy(TargetFramework originalFramework)
        {
            if (originalFramework == TargetFramework.Legacy)
            {
                return null;
            }

            var files = new List<string>
            {
                GlobalHandlerX,
                RuntimeErrorTemplate,
                ProjectNotebook
            };

            // The Japanese notebook is added next to the default one, not in its place, when the
            // preferred language's culture name is "ja".
            if (UiPathLanguage.GetPreferredLanguage()?.CultureName == "ja")
            {
                files.Add(ProjectNotebook_ja);
            }
            return files;
        }
    }
}
