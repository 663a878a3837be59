/*
 * Deletes a project item's file or folder from disk, tells the item's model about the deletion,
 * and then closes editor documents open at or beneath that path. Folder status is read before the
 * delete, while the path still exists on disk. The model is notified before documents are closed.
 */
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Shell.ViewModels.Project.Behaviors
{
    internal class FileSystemProjectItemDeleteBehavior : ProjectItemFileOperationsBaseBehavior, IFileSystemProjectItemDeleteBehavior, IProjectItemFileOperationsBaseBehavior
    {
        private readonly IDocumentService _documentService;

        public FileSystemProjectItemDeleteBehavior(IProjectService projectService, IApplicationStateService stateService, IExtendedFileSystem extendedFileSystem, IDocumentService documentService)
            : base(projectService, stateService, extendedFileSystem)
        {
            _documentService = documentService;
        }

        public async Task DeleteAsync(IFileSystemProjectItemViewModel item)
        {
            var isFolder = IsFolder(item.Path);

            await _extendedFileSystem.DeleteAsync(GetFileSystemInfoForPath(item.Path));

            await item.Model.OnAfterDelete(_projectService, isFolder);
            CloseOpenFiles(item.Path);
        }

        private void CloseOpenFiles(string path)
        {
            // Matches documents whose path equals the deleted path or lies beneath it; for
            // example, deleting folder "Flows" also closes "Flows\Main.xaml". ToList takes a
            // snapshot, so closing documents does not change the sequence being iterated.
            var filesToDelete = _documentService.Documents.Where(d => path.IsPathBaseOf(d.FilePath) || path.IsPathEqual(d.FilePath)).ToList();
            foreach (var file in filesToDelete)
            {
                _documentService.RequestClose(file, true);
            }
        }
    }
}
