/*
 * Decides whether workflow file and folder items in the project tree may be deleted or renamed,
 * based on the current project from the project service. Items of library projects follow one
 * rule: an item tied to a path in the library's IgnoredFiles is locked unless the project can be
 * edited. Other items are always renamable but cannot be deleted when they are, or contain, the
 * default entry point. With no suitable current project, deletion is refused.
 */
using System.IO.Abstractions;
using System.Linq;

using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Project
{
    public class WorkflowFileItemEditService : IWorkflowFileItemEditService
    {
        #region Fields

        private readonly IFileSystem _fileSystem;
        private readonly IProjectService _projectService;

        #endregion Fields

        public WorkflowFileItemEditService(IProjectService projectService, IFileSystem fileSystem)
        {
            _projectService = projectService;
            _fileSystem = fileSystem;
        }

        public bool CanDelete(IWorkflowFileProjectItem item)
        {
            if(item is ILibraryFileProjectItem libFile) return CanDeleteOrRenameLibraryFile(libFile);
            else return CanDeleteWorkflowFile(item);
        }

        public bool CanRename(IWorkflowFileProjectItem file)
        {
            if (file is ILibraryFileProjectItem libFile)
            {
                return CanDeleteOrRenameLibraryFile(libFile);
            }

            // Non-library files are always renamable; entry-point protection applies to deletion
            // only.
            return true;
        }

        private bool CanDeleteWorkflowFile(IWorkflowFileProjectItem workflowFile)
        {
            if (!(_projectService.CurrentProject is IWorkflowProjectModel project)) return false;

            // With no entry point location, no file is protected.
            if (project.DefaultEntryPoint?.Location == null) return true;

            return !project.DefaultEntryPoint.Location.IsPathEqual(workflowFile.Location);
        }

        private bool CanDeleteOrRenameLibraryFile(ILibraryFileProjectItem file)
        {
            var project = _projectService.CurrentProject;
            var libraryProject = project as ILibraryProjectModel;

            if (libraryProject == null) return false;

            // IgnoredFiles are relative to the project directory; with directory C:\Lib and entry
            // "Main.xaml", the file C:\Lib\Main.xaml is allowed only if CanEditProject returns
            // true.
            return (libraryProject.IgnoredFiles.Any(path => file.Location.IsPathEqual(_fileSystem.Path.Combine(project.Directory, path))) == false)
                    || _projectService.CanEditProject();
        }
    }

    public class WorkflowFolderItemEditService : IWorkflowFolderItemEditService
    {
        #region Fields

        private readonly IFileSystem _fileSystem;
        private readonly IProjectService _projectService;

        #endregion Fields

        public WorkflowFolderItemEditService(IProjectService projectService, IFileSystem fileSystem)
        {
            _projectService = projectService;
            _fileSystem = fileSystem;
        }

        public bool CanDelete(IWorkflowFolderProjectItem item)
        {
            if (item is ILibraryFolderProjectItem libFolder) return CanDeleteOrRenameLibraryFolder(libFolder);
            else return CanDeleteProjectFolder(item);
        }

        public bool CanRename(IWorkflowFolderProjectItem folder)
        {
            if (folder is ILibraryFolderProjectItem libFile)
            {
                return CanDeleteOrRenameLibraryFolder(libFile);
            }

            return true;
        }

        private bool CanDeleteProjectFolder(IWorkflowFolderProjectItem folder)
        {
            // Unlike the file check, any current project qualifies here, not just a workflow
            // project model.
            if (_projectService.CurrentProject == null) return false;

            if (_projectService.CurrentProject.DefaultEntryPoint?.Location == null) return true;

            // IsPathBaseOf blocks deleting any folder that contains the entry point, not only its
            // direct parent.
            return !folder.Location.IsPathBaseOf(_projectService.CurrentProject.DefaultEntryPoint.Location);
        }

        private bool CanDeleteOrRenameLibraryFolder(ILibraryFolderProjectItem folder)
        {
            var project = _projectService.CurrentProject;
            var libraryProject = project as ILibraryProjectModel;

            if (libraryProject == null) return false;

            // A folder is locked when it is the base path of any ignored file, such as folder
            // C:\Lib\Sub with ignored file Sub\A.xaml.
            return (libraryProject.IgnoredFiles.Any(path => folder.Location.IsPathBaseOf(_fileSystem.Path.Combine(project.Directory, path))) == false)
                    || _projectService.CanEditProject();
        }
    }
}
