/*
 * Manages mock files for workflows in the open project: it creates them from a template, deletes
 * or renames them together with their workflows, and keeps the mocking settings in step. In each
 * of these operations the settings entry is changed first and the file-system work follows, and
 * some failure paths roll the entry back. Document events trigger mock syncing on save and make
 * fast-savable mock documents permanently read-only. Project opening, open-failure and close
 * events initialize or unload the settings. The actual syncing of mocks against workflows is
 * delegated to the mock sync service.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.Project.ProjectItems;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.QA.Mocking.Services
{
    internal class MockingManagementService : IMockingManagementService
    {
        private readonly IExtendedFileSystem _extendedFileSystem;
        private readonly IProjectService _projectService;
        private readonly IMockingSettingsService _settingsService;
        private readonly ITemplateService _templateService;
        private readonly IDocumentService _documentService;
        private readonly IProjectUIService _projectUIService;
        private readonly IMockSyncService _mockSyncService;
        private readonly IDesignerFileService _designerFileService;

        public MockingManagementService(
            IExtendedFileSystem extendedFileSystem,
            IProjectService projectService,
            IMockingSettingsService settingsService,
            ITemplateService templateService,
            IDocumentService documentService,
            IProjectUIService projectUIService,
            IMockSyncService mockSyncService,
            IDesignerFileService designerFileService)
        {
            _extendedFileSystem = extendedFileSystem;
            _projectService = projectService;
            _settingsService = settingsService;
            _templateService = templateService;
            _documentService = documentService;
            _projectUIService = projectUIService;
            _mockSyncService = mockSyncService;
            _designerFileService = designerFileService;

            // A save runs both OnDocumentSaved and OnDocumentModified, one syncing the saved
            // file's mocks and the other locking the document if it is a mock; opening runs only
            // the lock check.
            _documentService.DocumentSaved += OnDocumentSaved;
            // DocumentOpened takes a Task-returning handler, so the synchronous check is wrapped
            // in a lambda that returns a completed task.
            _documentService.DocumentOpened += (sender, e) => { OnDocumentModified(sender, e); return Task.CompletedTask; };
            _documentService.DocumentSaved += OnDocumentModified;

            _projectService.ProjectOpening += ProjectService_ProjectOpening;
            _projectService.ProjectOpenFailed += ProjectService_ProjectOpenFailed;
            _projectService.ProjectClosed += ProjectService_ProjectClosed;
        }

        private void OnDocumentModified(object sender, DocumentEventArgs e)
        {
            try
            {
                // Check if document is mock and make it permanently read-only if it supports fast save
                // Since mocks are just test artifacts and we really shouldn't change them at DT, ever.
                // The main consumer scenario was Migrate, which triggers a lot of document save for all workflows
                // but resets their dirty flag, which means that the fast save file internal document was not
                // used by the document service, hence all the changes were lost when saving. By making it
                // permanently read-only(which is allowed for non-markup documents and workflow.mock extension),
                // save is not executed and the fast save/correct file is resolved
                if (e.Document is not IWorkflowDocument workflowDocument || (!e.Document.CanChangeReadOnlyState && e.Document.IsReadOnly) || !IsMock(e.Document.FilePath) || !_designerFileService.CanFastSave(
                        workflowDocument.WorkflowId))
                {
                    return;
                }

                // This is reached only for a workflow document that is registered as a mock, can
                // fast save and is not already locked read-only; every other document returns
                // above unchanged.
                e.Document.MakePermanentlyReadOnly();
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        private void OnDocumentSaved(object sender, DocumentEventArgs e)
        {
            try
            {
                // The saved path goes to the mock sync service, which syncs any mocks registered
                // for it.
                _mockSyncService.Sync(e.Document.FilePath);
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        public bool HasMocks(string filePath)
        {
            // Null or empty paths return false here before they reach the settings service.
            return !string.IsNullOrEmpty(filePath) && _settingsService.HasMocks(filePath);
        }

        public bool IsMock(string filePath)
        {
            return _settingsService.IsMock(filePath);
        }

        public Shared.Mocks.Models.MockInfo GetMockInfoForMock(string filePath)
        {
            return _settingsService.GetMockInfoForMock(filePath);
        }

        public async Task<string> CreateMockAsync(string workflowFilePath)
        {
            // The settings entry is added before the file exists; an error while adding it
            // surfaces as a RecoverableException thrown from TryCreatingNewMockEntry.
            var mockFilePath = await TryCreatingNewMockEntry(workflowFilePath);
            if (string.IsNullOrEmpty(mockFilePath))
            {
                return string.Empty;
            }
            // If the template is missing or document creation yields null, the entry just added is
            // removed again, so settings do not point at a file that was never created.
            if (await CreateMockFile(workflowFilePath, mockFilePath) is null)
            {
                await _settingsService.OnMockRemoved(mockFilePath);
                return string.Empty;
            }

            return mockFilePath;
        }

        public async Task RemoveMocksForWorkflow(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !HasMocks(filePath))
            {
                return;
            }

            // Stored mock paths are relative and are combined with the project directory. Select
            // is deferred, so this mapping runs again each time mocks is enumerated, including
            // inside NotifyDeleteCompleted.
            var mocks = _settingsService.GetMocksForWorkflow(filePath).Select((m) => GetAbsolutePath(m));
            foreach(var mock in mocks)
            {
                // Each open mock document is closed before its file is deleted; a failed delete is
                // traced and the loop goes on to the next mock.
                CloseDocumentIfOpen(mock);
                try
                {
                    _extendedFileSystem.Delete(_extendedFileSystem.FileInfo.FromFileName(mock));
                }
                catch(Exception ex)
                {
                    ex.Trace();
                }
            }

            // The deleted paths are passed on so the matching project items get their after-delete
            // hook and the project tree is refreshed.
            await NotifyDeleteCompleted(mocks);
        }

        public async Task RemoveMock(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !IsMock(filePath))
            {
                return;
            }

            // Only the settings entry is removed here; the mock file on disk is left untouched.
            try
            {
                await _settingsService.OnMockRemoved(filePath);
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        public async Task RenameMockedFileAsync(string oldFilePath, string newFilePath, bool renameMocks)
        {
            // Nothing happens when the new path has no file or the old path has no mocks;
            // otherwise the workflow's entries are repointed first, and renameMocks decides
            // whether the mock files are also moved.
            if (await TryRenamingMockedFileEntry(oldFilePath, newFilePath) is false)
            {
                return;
            }

            if (renameMocks)
            {
                await RenameMockFilesForWorkflow(newFilePath);
            }
        }

        private Task ProjectService_ProjectOpening(object sender, FileInfoArgs e)
        {
            // Settings are loaded for the directory that holds the project file being opened.
            _settingsService.InitializeProject(e.File.DirectoryName);
            return Task.CompletedTask;
        }

        private Task ProjectService_ProjectOpenFailed(object sender, OperationFailedArgs<FileInfoBase> e)
        {
            // A failed open and a close both unload the settings, so no mapping from the previous
            // project remains loaded.
            _settingsService.Unload();
            return Task.FromResult(true);
        }

        private void ProjectService_ProjectClosed(object sender, System.EventArgs e)
        {
            _settingsService.Unload();
        }

        private async Task<IDocument> CreateMockFile(string workflowFilePath, string mockFilePath)
        {
            var templateId = "{A65B17E7-3F06-48FE-898D-12AA28585897}";
            // The mock template is looked up by its fixed id; a missing template, or one that is
            // not a MockFileTemplate, makes this return null.
            var template = _templateService.GetTemplate<IDocumentTemplate>(templateId) as MockFileTemplate;

            if (template == null)
            {
                return null;
            }

            // The template receives the full text of the source workflow, the mock's file name
            // without extension as the document name, and the mock path as its destination.
            var sourceContents = _extendedFileSystem.File.ReadAllText(workflowFilePath);

            template.DocumentName = _extendedFileSystem.Path.GetFileNameWithoutExtension(mockFilePath);
            template.Destination = mockFilePath;
            template.OriginalWorkflow = sourceContents;

            return await _documentService.CreateNewAsync(template);
        }

        private async Task RenameMockFilesForWorkflow(string newWorkflowPath)
        {
            // This runs after the workflow's own entries were repointed, so the mocks are looked
            // up under the new workflow path.
            var mockFilePaths = _settingsService.GetMocksForWorkflow(newWorkflowPath);
            var mockProjectItems = _projectUIService
                .GetItems((i) => i is MockFileProjectItem)
                .ToList();
            var renamedItems = new Dictionary<string, IProjectItem>();
            var hadErrors = false;

            foreach (var mockPath in mockFilePaths)
            {
                // Each mock's settings entry is renamed before its file moves; if that fails, the
                // mock is marked as an error and its file is left where it is.
                var newMockPath = await TryRenamingMockFileEntry(mockPath, newWorkflowPath);
                if (string.IsNullOrEmpty(newMockPath))
                {
                    hadErrors = true;
                    continue;
                }
                // The project item is matched by the mock's old absolute location, before the move
                // changes it, and may be null when no item matches.
                var mockProjectItem = mockProjectItems
                    .FirstOrDefault((i) => i.Location.IsPathEqual(GetAbsolutePath(mockPath)));
                try
                {
                    await _extendedFileSystem.MoveAsync(_extendedFileSystem.FileInfo.FromFileName(GetAbsolutePath(mockPath)), _extendedFileSystem.FileInfo.FromFileName(newMockPath));
                }
                catch(Exception ex)
                {
                    ex.Trace();
                    // After a failed move, the entry is renamed back from the new path to the old
                    // one, so settings keep pointing at the file that still exists.
                    await _settingsService.OnMockRenamed(newMockPath, mockPath);
                    hadErrors = true;
                    continue;
                }
                // The map goes from each new absolute mock path to the project item found at the
                // old location.
                renamedItems.Add(newMockPath, mockProjectItem);
            }
            // Successful renames are reported even when some failed, and only after that is a
            // single RecoverableException raised for the failures.
            await NotifyRenameCompleted(renamedItems);

            if (hadErrors)
            {
                throw new RecoverableException(strings.RenameMockFailed_ErrorMessage);
            }
        }

        private async Task NotifyRenameCompleted(IDictionary<string, IProjectItem> renamedItems)
        {
            // Every registered file-system events service receives the same rename map, awaited
            // one after another.
            foreach (var renameService in _projectService.EnumerateRegisteredServices<IFileSystemEventsService<IProjectItem>>())
            {
                await renameService.OnFileSystemRenamed(renamedItems);
            }
        }

        private async Task NotifyDeleteCompleted(IEnumerable<string> mockPaths)
        {
            // Items are matched by plain string equality of their location against the deleted
            // paths, not by IsPathEqual, so both must use the same path form.
            var mockItems = _projectUIService.GetItems(i => mockPaths.Contains(i.Location));
            foreach (var mockItem in mockItems)
            {
                await mockItem?.OnAfterDelete(_projectService);
            }
            // The project tree is refreshed once, after all item hooks have completed.
            await _projectUIService.RefreshAsync();
        }

        private string GetAbsolutePath(string relativePath)
        {
            // Settings store project-relative paths; this is the single place where they are
            // turned back into full paths.
            return _extendedFileSystem.Path.Combine(_projectService.CurrentProject?.Directory, relativePath);
        }

        private bool IsInvalidFilePath(string filePath)
        {
            // A path counts as invalid when it is empty or when no file exists at it.
            return string.IsNullOrEmpty(filePath) || !_extendedFileSystem.File.Exists(filePath);
        }

        private string GetMockFilePath(string originalFilePath)
        {
            var mockDirectoryPath = GetOrCreateMockFolderPath(originalFilePath);
            if (string.IsNullOrEmpty(mockDirectoryPath))
            {
                return string.Empty;
            }
            var filename = _extendedFileSystem.Path.GetFileNameWithoutExtension(originalFilePath);
            var extension = _extendedFileSystem.Path.GetExtension(originalFilePath);
            var mockFilename = $"{filename}_mock";
            var mockPath = _extendedFileSystem.Path.Combine(mockDirectoryPath, mockFilename) + extension;
            // Example: for project C:\P and workflow C:\P\Flows\Main.xaml, the candidate is
            // C:\P\Mocks\Flows\Main_mock.xaml, which is then passed through
            // GetUniquePathWithUnderscore.
            mockPath = _extendedFileSystem.GetUniquePathWithUnderscore(mockPath);
            return mockPath;
        }

        /// <summary>
        /// The workflow's folder structure is mirrored under a Mocks folder at the project root.
        /// For a workflow at the root, GetDirectoryName yields an empty string and the result is
        /// Mocks itself. The folder is created if it is missing, even when the caller later fails.
        /// </summary>
        private string GetOrCreateMockFolderPath(string originalFilePath)
        {
            var projectPath = _projectService.CurrentProject?.Directory;
            if (string.IsNullOrEmpty(projectPath) || string.IsNullOrEmpty(originalFilePath))
            {
                return string.Empty;
            }

            var mockFolderPath = _extendedFileSystem.Path.Combine(projectPath, "Mocks");
            var workflowRelativePath = originalFilePath.GetPathRelativeTo(projectPath);
            var workflowFilesParentFolder = _extendedFileSystem.Path.GetDirectoryName(workflowRelativePath);
            mockFolderPath = _extendedFileSystem.Path.Combine(mockFolderPath, workflowFilesParentFolder);

            if (!_extendedFileSystem.Directory.Exists(mockFolderPath))
            {
                _extendedFileSystem.Directory.CreateDirectory(mockFolderPath);
            }

            return mockFolderPath;
        }

        private void CloseDocumentIfOpen(string filePath)
        {
            // Only the first open document whose path matches is closed.
            var document = _documentService.Documents.FirstOrDefault(d => d.FilePath.IsPathEqual(filePath));
            if (document != null)
            {
                _documentService.RequestClose(document, true);
            }
        }

        private async Task<string> TryCreatingNewMockEntry(string workflowFilePath)
        {
            // Returns empty without touching settings when the workflow file is missing or no mock
            // folder path can be built.
            if (IsInvalidFilePath(workflowFilePath))
            {
                return string.Empty;
            }
            var mockFilePath = GetMockFilePath(workflowFilePath);
            if (string.IsNullOrEmpty(mockFilePath))
            {
                return string.Empty;
            }
            try
            {
                await _settingsService.OnMockCreated(workflowFilePath, mockFilePath);
            }
            catch (Exception ex)
            {
                // A settings failure is rethrown with the create-failed message, and the original
                // exception is kept as the inner exception.
                throw new RecoverableException(strings.CreateMockFailed_ErrorMessage, null, ex);
            }

            return mockFilePath;
        }

        private async Task<bool> TryRenamingMockedFileEntry(string oldFilePath, string newFilePath)
        {
            // False means nothing was changed; a failure inside the settings service is rethrown
            // as a RecoverableException rather than returned as false.
            if (IsInvalidFilePath(newFilePath) || !HasMocks(oldFilePath))
            {
                return false;
            }

            try
            {
                await _settingsService.OnMockedFileRenamed(oldFilePath, newFilePath);
            }
            catch (Exception ex)
            {
                throw new RecoverableException(strings.RenameMockedFileFailed_ErrorMessage, null, ex);
            }

            return true;
        }

        private async Task<string> TryRenamingMockFileEntry(string mockPath, string newWorkflowPath)
        {
            // The new mock path is derived from the new workflow path the same way as on creation;
            // an empty path, a missing old mock file or a traced settings failure all return
            // empty.
            var newMockPath = GetMockFilePath(newWorkflowPath);
            if (string.IsNullOrEmpty(newMockPath) || !_extendedFileSystem.File.Exists(GetAbsolutePath(mockPath)))
            {
                return string.Empty;
            }

            try
            {
                await _settingsService.OnMockRenamed(mockPath, newMockPath);
            }
            catch(Exception ex)
            {
                ex.Trace();
                return string.Empty;
            }

            return newMockPath;
        }

        public void UpdateMocks(IReadOnlyCollection<string> modifiedFiles)
        {
            try
            {
                //When updating the folder status the modifiedFiles will be null
                if (modifiedFiles is null || !modifiedFiles.Any())
                {
                    return;
                }
                // A change to the mock config file reloads the mappings from disk before syncing,
                // so the sync uses the updated mapping.
                if (modifiedFiles.Any(f => _settingsService.IsMockConfigFile(f)))
                {
                    _settingsService.ReloadMocksInformation();
                }
                // Each modified file is then treated as a possible mocked workflow whose mocks may
                // need syncing.
                _mockSyncService.Sync(modifiedFiles);
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }
    }
}
