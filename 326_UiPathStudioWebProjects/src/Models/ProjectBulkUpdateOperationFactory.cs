/*
 * Turns local file-system changes under a project folder into bulk update operation records for
 * the web project. Setup stores the project root, and it has to be called first because every
 * operation's Path is made relative to it. Folder operations build Path with
 * MakeRelativePathFriendly, and file operations build it with GetWebFriendlyRelativePath. Both
 * helpers map a root result to "." and switch backslashes to forward slashes. Add and update file
 * operations also carry the full local path and a new archive id.
 */
using System.Collections.Generic;
using System.IO;
using UiPath.Shared.Extensions;

namespace UiPath.Studio.WebProjects.Models
{
    public class ProjectBulkUpdateOperationFactory
    {
        /// <summary>
        /// Project root set by Setup; it stays null until Setup runs, and both path helpers read
        /// it.
        /// </summary>
        private string _projectPath;

        public void Setup(string projectPath)
        {
            _projectPath = projectPath;
        }

        /// <summary>
        /// Name is the folder's last segment, while Path is the folder's parent relative to the
        /// project, not the folder itself.
        /// </summary>
        public ProjectBulkUpdateOperationDto AddFolderOp(string addedFolder)
        {
            return new ProjectBulkUpdateOperationDto()
            {
                Operation = ProjectBulkUpdateOperationType.Add,
                ResourceType = ProjectBulkUpdateResourceType.Folder,
                Name = Path.GetFileName(addedFolder),
                Path = MakeRelativePathFriendly(addedFolder)
            };
        }

        public ProjectBulkUpdateOperationDto RemoveFolderOp(string deletedFolder)
        {
            return new ProjectBulkUpdateOperationDto()
            {
                Operation = ProjectBulkUpdateOperationType.Remove,
                ResourceType = ProjectBulkUpdateResourceType.Folder,
                Name = Path.GetFileName(deletedFolder),
                Path = MakeRelativePathFriendly(deletedFolder)
            };
        }

        /// <summary>
        /// Name is used as given; OldPath and Path are the parent folders of the old and new
        /// locations, not the folder paths themselves.
        /// </summary>
        public ProjectBulkUpdateOperationDto MoveFolderOp(string name, string oldPath, string newPath)
        {
            return new ProjectBulkUpdateOperationDto()
            {
                Operation = ProjectBulkUpdateOperationType.Move,
                ResourceType = ProjectBulkUpdateResourceType.Folder,
                Name = name,
                Path = MakeRelativePathFriendly(newPath),
                OldPath = MakeRelativePathFriendly(oldPath),
            };
        }

        /// <summary>
        /// Path goes through the same parent-folder reduction as the other folder operations.
        /// </summary>
        public ProjectBulkUpdateOperationDto RenameFolderOp(string oldName, string newName, string path)
        {
            return new ProjectBulkUpdateOperationDto()
            {
                Operation = ProjectBulkUpdateOperationType.Rename,
                ResourceType = ProjectBulkUpdateResourceType.Folder,
                Name = newName,
                OldName = oldName,
                Path = MakeRelativePathFriendly(path)
            };
        }

        /// <summary>
        /// Each call makes a new GUID for ArchiveId, so separate calls for the same file get
        /// separate ids.
        /// </summary>
        public ProjectBulkUpdateOperationDto AddFileOp(string path)
        {
            return new ProjectBulkUpdateOperationDto()
            {
                Operation = ProjectBulkUpdateOperationType.Add,
                ResourceType = ProjectBulkUpdateResourceType.File,
                Name = Path.GetFileName(path),
                LocalResourcePath = path,
                Path = GetWebFriendlyRelativePath(path),
                ArchiveId = System.Guid.NewGuid().ToString()
            };
        }

        public ProjectBulkUpdateOperationDto UpdateFileOp(string path)
        {
            return new ProjectBulkUpdateOperationDto()
            {
                Operation = ProjectBulkUpdateOperationType.Update,
                ResourceType = ProjectBulkUpdateResourceType.File,
                Name = Path.GetFileName(path),
                LocalResourcePath = path,
                Path = GetWebFriendlyRelativePath(path),
                ArchiveId = System.Guid.NewGuid().ToString()
            };
        }
        /// <summary>
        /// Path and OldPath are the folders that contain the new and old file locations, not the
        /// file paths.
        /// </summary>
        public ProjectBulkUpdateOperationDto MoveFileOp(string name, string oldPath, string newPath)
        {
            return new ProjectBulkUpdateOperationDto()
            {
                Operation = ProjectBulkUpdateOperationType.Move,
                ResourceType = ProjectBulkUpdateResourceType.File,
                Name = name,
                Path = GetWebFriendlyRelativePath(newPath),
                OldPath = GetWebFriendlyRelativePath(oldPath),
            };
        }

        public ProjectBulkUpdateOperationDto RenameFileOp(string oldName, string newName, string path)
        {
            return new ProjectBulkUpdateOperationDto()
            {
                Operation = ProjectBulkUpdateOperationType.Rename,
                ResourceType = ProjectBulkUpdateResourceType.File,
                Name = newName,
                OldName = oldName,
                Path = GetWebFriendlyRelativePath(path)
            };
        }
        /// <summary>
        /// Unlike the add and update operations, this one carries no local path and no archive id.
        /// </summary>
        public ProjectBulkUpdateOperationDto RemoveFileOp(string path)
        {
            return new ProjectBulkUpdateOperationDto()
            {
                Operation = ProjectBulkUpdateOperationType.Remove,
                ResourceType = ProjectBulkUpdateResourceType.File,
                Name = Path.GetFileName(path),
                Path = GetWebFriendlyRelativePath(path),
            };
        }

        /// <summary>
        /// Makes the path relative to the project root first, then drops its last segment with
        /// Path.GetDirectoryName.
        /// </summary>
        private string MakeRelativePathFriendly(string path)
        {
            var relativePath = path.GetPartialPathRelativeTo(_projectPath);
            // Use Path since we want to remove the name
            relativePath = Path.GetDirectoryName(relativePath);
            // Example: a relative result of "Sub" has an empty directory name, so it is sent as
            // "."; a result of "A\B" becomes "A".
            if (relativePath == "")
            {
                return ".";
            }
            return relativePath.Replace("\\", "/");
        }

        /// <summary>
        /// Takes the file's containing folder first, then makes that folder relative to the project
        /// root.
        /// </summary>
        private string GetWebFriendlyRelativePath(string fullPath)
        {
            var directoryPath = Path.GetDirectoryName(fullPath);
            var path = directoryPath.GetPartialPathRelativeTo(_projectPath);
            // A lone backslash stands for the project root and is sent as "."; other results such
            // as "Sub\Inner" become "Sub/Inner".
            if (path == "\\")
            {
                return ".";
            }
            return path.Replace("\\", "/");
        }
    }
}
