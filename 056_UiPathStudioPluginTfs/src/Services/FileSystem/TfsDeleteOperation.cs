/*
 * Deletes a path both in TFS and on disk. Pending changes under the path are undone first; a
 * pending rename redirects the delete to the item's original local name. A delete is pended only
 * while the item is still versioned. The file or folder is removed from disk if either the undo or
 * the pended delete took effect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using Microsoft.TeamFoundation.VersionControl.Client;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Tfs.Interfaces;

namespace UiPath.Studio.Plugin.Tfs.Services.FileSystem
{
    internal class TfsDeleteOperation : ITfsDeleteOperation
    {
        private readonly IFileSystem _fileSystem;

        public TfsDeleteOperation(IFileSystem fileSystem)
        {
            // File systems implementing IExtendedFileSystem are rejected when the operation is
            // built.
            if (fileSystem is IExtendedFileSystem)
            {
                throw new InvalidOperationException(nameof(fileSystem));
            }

            _fileSystem = fileSystem;
        }

        public bool Delete(IWorkspace workspace, string path)
        {
            var pendingChanges = workspace.GetPendingChanges(path, RecursionType.Full);
            var currentName = path;
            var success = false;
            var deletable = true;
            if (pendingChanges.Length > 0)
            {
                // A pending rename means the versioned item lives at its pre-rename location, so
                // that name is used from here on.
                if (TryGetOriginalName(path, pendingChanges, workspace, out var originalName))
                {
                    currentName = originalName;
                }

                success |= workspace.Undo(pendingChanges) > 0;
                // After the undo, an item that was only pending an add has no local version, so no
                // server delete is pended for it.
                deletable = IsPathVersioned(workspace, currentName);
            }

            // The |= keeps an earlier undo success, so the disk copy is still removed when no
            // server delete is pended.
            success |= deletable && workspace.PendDelete(new[] { currentName }, RecursionType.Full, LockLevel.CheckOut, true) > 0;
            if (success)
            {
                if (_fileSystem.Directory.Exists(currentName))
                {
                    // Folders are removed recursively, with their contents.
                    _fileSystem.Directory.Delete(currentName, true);
                }
                else if (_fileSystem.File.Exists(currentName))
                {
                    _fileSystem.File.Delete(currentName);
                }
            }

            return success;
        }

        private bool IsPathVersioned(IWorkspace workspace, string targetPath)
        {
            var localVersions = workspace.GetLocalVersions(new[] { new ItemSpec(targetPath, RecursionType.None) }, false);
            var itemversion = localVersions?.FirstOrDefault()?.FirstOrDefault();
            return itemversion != null;
        }

        private bool TryGetOriginalName(string path, IEnumerable<PendingChange> pendingChanges, IWorkspace workspace, out string name)
        {
            name = null;
            // Only a rename whose local item matches the path by exact string is used.
            var change = pendingChanges.FirstOrDefault(c => c.IsRename && c.LocalItem == path);
            if (!string.IsNullOrEmpty(change?.SourceServerItem))
            {
                var localPath = workspace.TryGetLocalItemForServerItem(change.SourceServerItem);
                if (!string.IsNullOrEmpty(localPath))
                {
                    name = localPath;
                    return true;
                }
            }

            return false;
        }
    }
}
