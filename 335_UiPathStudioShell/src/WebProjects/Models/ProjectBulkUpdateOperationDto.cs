/*
 * Defines the wire models for web projects and builds the bulk-update operations that describe
 * local file and folder changes. ProjectBulkUpdateOperationFactory turns absolute local paths into
 * operations whose Path is the containing folder relative to the project root, written with
 * forward slashes and with '.' for the root. File add and update operations also carry the local
 * path and a fresh archive id. The upload service uses these to read the file and to name its zip
 * entry. Setup must be called with the project root before any factory method, because every path
 * conversion reads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UiPath.Studio.Shell.WebProjects.Models
{
    public class ProjectBulkUpdateOperationDto
    {
        public ProjectBulkUpdateOperationType Operation { get; set; }
        public ProjectBulkUpdateResourceType ResourceType { get; set; }
        /// <summary>
        /// Relative location with forward slashes. For both files and folders it names the
        /// containing folder, with '.' for the project root.
        /// </summary>
        public string Path { get; set; }
        public string OldPath { get; set; }
        public string Name { get; set; }
        public string OldName { get; set; }
        public string ArchiveId { get; set; }
        /// <summary>
        /// Kept only locally; it is the absolute file path that is read when the file is zipped.
        /// </summary>
        [JsonIgnore]
        public string LocalResourcePath { get; set; }
        /// <summary>
        /// Counts the folder segments of Path: '.' gives 0, and for example 'Main/Sub' splits into
        /// 2.
        /// </summary>
        [JsonIgnore]
        public int PathDepth => 
            Path == "." ? 
                0 :
                Path.Split('/').Length;

        /// <summary>
        /// True only for file add and update operations, which are the only ones whose content goes
        /// into the upload archive.
        /// </summary>
        [JsonIgnore]
        public bool IsFileAddedOrUpdated =>
            ResourceType == ProjectBulkUpdateResourceType.File &&
            (Operation == ProjectBulkUpdateOperationType.Add || Operation == ProjectBulkUpdateOperationType.Update);
    }

    public class ProjectBulkUpdateOperationFactory
    {
        /// <summary>
        /// Absolute project root, null until Setup runs.
        /// </summary>
        private string _projectPath;

        public void Setup(string projectPath)
        {
            _projectPath = projectPath;
        }

        /// <summary>
        /// Folder operations compute Path through MakeRelativePathFriendly, which yields the parent
        /// of the folder; the folder itself is in Name.
        /// </summary>
        public ProjectBulkUpdateOperationDto AddFolderOp(string addedFolder) => 
            new ProjectBulkUpdateOperationDto
            {
                Operation = ProjectBulkUpdateOperationType.Add,
                ResourceType = ProjectBulkUpdateResourceType.Folder,
                Name = Path.GetFileName(addedFolder),
                Path = MakeRelativePathFriendly(addedFolder)
            };

        public ProjectBulkUpdateOperationDto RemoveFolderOp(string deletedFolder) => 
            new ProjectBulkUpdateOperationDto
            {
                Operation = ProjectBulkUpdateOperationType.Remove,
                ResourceType = ProjectBulkUpdateResourceType.Folder,
                Name = Path.GetFileName(deletedFolder),
                Path = MakeRelativePathFriendly(deletedFolder),
            };

        /// <summary>
        /// Move keeps Name and records both the new parent folder and the old one.
        /// </summary>
        public ProjectBulkUpdateOperationDto MoveFolderOp(string name, string oldPath, string newPath) => 
            new ProjectBulkUpdateOperationDto
            {
                Operation = ProjectBulkUpdateOperationType.Move,
                ResourceType = ProjectBulkUpdateResourceType.Folder,
                Name = name,
                Path = MakeRelativePathFriendly(newPath),
                OldPath = MakeRelativePathFriendly(oldPath)
            };

        /// <summary>
        /// Rename keeps the location in Path and records the change only through Name and OldName.
        /// </summary>
        public ProjectBulkUpdateOperationDto RenameFolderOp(string oldName, string newName, string path) => 
            new ProjectBulkUpdateOperationDto
            {
                Operation = ProjectBulkUpdateOperationType.Rename,
                ResourceType = ProjectBulkUpdateResourceType.Folder,
                Name = newName,
                OldName = oldName,
                Path = MakeRelativePathFriendly(path),
            };

        /// <summary>
        /// Each call produces a new GUID, so two operations for the same file never share an
        /// archive entry name.
        /// </summary>
        public ProjectBulkUpdateOperationDto AddFileOp(string path) =>
            new ProjectBulkUpdateOperationDto
            {
                Operation = ProjectBulkUpdateOperationType.Add,
                ResourceType = ProjectBulkUpdateResourceType.File,
                Name = Path.GetFileName(path),
                LocalResourcePath = path,
                Path = GetWebFriendlyRelativePath(path),
                ArchiveId = Guid.NewGuid().ToString()
            };


        public ProjectBulkUpdateOperationDto UpdateFileOp(string path) =>
            new ProjectBulkUpdateOperationDto
            {
                Operation = ProjectBulkUpdateOperationType.Update,
                ResourceType = ProjectBulkUpdateResourceType.File,
                Name = Path.GetFileName(path),
                LocalResourcePath = path,
                Path = GetWebFriendlyRelativePath(path),
                ArchiveId = Guid.NewGuid().ToString()
            };

        /// <summary>
        /// Unlike add and update, the move, rename and remove operations carry no LocalResourcePath
        /// or ArchiveId, so no file content is sent for them.
        /// </summary>
        public ProjectBulkUpdateOperationDto MoveFileOp(string name, string oldPath, string newPath) =>
            new ProjectBulkUpdateOperationDto
            {
                Operation = ProjectBulkUpdateOperationType.Move,
                ResourceType = ProjectBulkUpdateResourceType.File,
                Name = name,
                Path = GetWebFriendlyRelativePath(newPath),
                OldPath = GetWebFriendlyRelativePath(oldPath),
            };

        public ProjectBulkUpdateOperationDto RenameFileOp(string oldName, string newName, string path) =>
            new ProjectBulkUpdateOperationDto
            {
                Operation = ProjectBulkUpdateOperationType.Rename,
                ResourceType = ProjectBulkUpdateResourceType.File,
                Name = newName,
                OldName = oldName,
                Path = GetWebFriendlyRelativePath(path),
            };

        public ProjectBulkUpdateOperationDto RemoveFileOp(string path) =>
            new ProjectBulkUpdateOperationDto
            {
                Operation = ProjectBulkUpdateOperationType.Remove,
                ResourceType = ProjectBulkUpdateResourceType.File,
                Name = Path.GetFileName(path),
                Path = GetWebFriendlyRelativePath(path),
            };

        /// <summary>
        /// Relativizes first and then drops the last segment. A relative result of 'Main\Sub' gives
        /// 'Main', while a single segment such as 'Sub' has an empty parent, which becomes '.'.
        /// </summary>
        private string MakeRelativePathFriendly(string path)
        {
            var partialPathRelativeTo = path.GetPartialPathRelativeTo(_projectPath);
            partialPathRelativeTo = Path.GetDirectoryName(partialPathRelativeTo);
            return partialPathRelativeTo == "" ? 
                "." : 
                partialPathRelativeTo.Replace("\\", "/");
        }

        private string GetWebFriendlyRelativePath(string fullPath)
        {
            // Takes the file's directory before relativizing, unlike MakeRelativePathFriendly. A
            // relative result that is a lone backslash maps to '.', and any other result has its
            // backslashes turned into forward slashes.
            var relativeToPath = Path.GetDirectoryName(fullPath).GetPartialPathRelativeTo(_projectPath);
            return relativeToPath == @"\" ? "." : relativeToPath.Replace("\\", "/");
        }

    }

    /// <summary>
    /// Server snapshot of a project. The upload service stores the snapshot returned by each upload
    /// on WebProject.Snapshot.
    /// </summary>
    public sealed class ProjectDto
    {
        public string Id { get; set; }
        public string ExpressionLanguage { get; set; }
        public string ProjectType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime LastModifiedTime { get; set; }
        public DateTime? PinDate { get; set; }
        public DateTime CreationTime { get; set; }
        public string UserId { get; set; }
        /// <summary>
        /// Root of the folder tree; each FolderDto nests its child folders and files.
        /// </summary>
        public FolderDto RootFolder { get; set; }
        public IEnumerable<PackageDto> Dependencies { get; set; }
        public bool HasTrigger { get; set; }
        public bool DisableAutoUpdate { get; set; }
    }

    public sealed class FolderDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public IEnumerable<FolderDto> Folders { get; set; }
        public IEnumerable<FileDto> Files { get; set; }
    }

    public sealed class FileDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsMain { get; set; }
    }

    public sealed class PackageDto
    {
        public string Name { get; set; }
        public string Version { get; set; }
    }

    public sealed class SapPublishCompleteDto
    {
        public PackageDto Package { get; set; }
        public string Schema { get; set; }
    }

    public sealed class ConfirmationDto
    {
        public bool Success { get; set; }
        public string Error { get; set; }
    }

    public sealed class ProjectLockDto
    {
        public bool Success { get; set; }
        public DateTime LockExpirationDate { get; set; }
        public string LockKey { get; set; }
        public string LockName { get; set; }
        public DateTime LastModifiedTime { get; set; }
    }

    public sealed class StudioWebArgs
    {
        public string ProjectId { get; set; }
        public string ProjectUrl { get; set; }
        public string ProjectName { get; set; }
        public string SapContextTenantKey { get; set; }
        public bool ConvertToWindows { get; set; }

        public string NewPackageName { get; set; }
        public string NewPackageVersion { get; set; }
        public string SelectedWorkflowRelativePath { get; set; }

        public string AddedActivityFullyQualifiedName { get; set; }
        public string InsertParentIdRef { get; set; }
        public int InsertPositionIndex { get; set; }
    }
}
