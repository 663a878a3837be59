/*
 * Performs file and folder operations directly on an injected IFileSystem, acting as the fallback
 * handler that claims every path. BeginAccessAsync calls IsEditingAllowed, which bases its answer
 * on whether the item exists and carries the ReadOnly attribute, and turns a Write request into
 * Read when the item is read-only. The async methods run the synchronous work inline and return
 * completed tasks. A directory moved onto a path that differs only in letter case goes through a
 * temporary sibling name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop;
using Microsoft.VisualBasic.FileIO;
using UiPath.Studio.Core;

namespace UiPath.Studio.ContractsImplementations
{
    public class DefaultFileSystemOperationsImpl : IFileSystemOperations
    {
        private readonly IFileSystem _fileSystem;

        public DefaultFileSystemOperationsImpl(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public Task<IBeginAccessResult> BeginAccessAsync(IBeginAccessArgs args)
        {
            var path = args.Path;
            // A missing DesiredAccess becomes the enum's default value and is returned as it is;
            // only a Write request is checked.
            var accessMode = args.DesiredAccess.GetValueOrDefault();
            if (accessMode == AccessMode.Write)
            {
                // IsEditingAllowed yields exactly one result, so First() reads the read-only
                // verdict for this path.
                accessMode = IsEditingAllowed(path).First().IsEditingAllowed
                                 ? AccessMode.Write
                                 : AccessMode.Read;
            }
                
            return Task.FromResult<IBeginAccessResult>(new BeginAccessResult {AccessMode = accessMode});
        }

        /// <summary>
        /// Claims every path, so any enumeration of capable services always includes this
        /// implementation.
        /// </summary>
        public bool CanHandle(FileSystemInfoBase path) => true;

        public Task<bool> CanHandleAsync(FileSystemInfoBase path) => Task.FromResult(true);

        public void Delete(FileSystemInfoBase item)
        {
            // Directories are deleted recursively with their contents; anything else is deleted as
            // a file.
            if (item is DirectoryInfoBase dir)
                _fileSystem.Directory.Delete(dir.FullName, true);
            else
                _fileSystem.File.Delete(item.FullName);
        }

        public Task DeleteAsync(FileSystemInfoBase item)
        {
            Delete(item);
            return Task.FromResult(true);
        }

        public Task EndAccessAsync(IEndAccessArgs args)
        {
            return Task.FromResult(true);
        }

        public IEnumerable<IIsEditingAllowedResult> IsEditingAllowed(FileSystemInfoBase path)
        {
            // A path that does not exist yet counts as editable; an existing one is editable
            // unless it has the ReadOnly attribute.
            var result = new IsEditingAllowedResult()
            {
                IsEditingAllowed = !path.Exists || !path.Attributes.HasFlag(FileAttributes.ReadOnly),
            };

            if (!result.IsEditingAllowed)
            {
                result.Reason = string.Format(Core.LocalizationResources.strings.FileIsReadOnly, path.Name);
            }

            // Because this is an iterator, the check runs only when the sequence is enumerated,
            // using Exists and Attributes as path reports them at that time.
            yield return result;
        }

        public void Move(FileSystemInfoBase from, FileSystemInfoBase to)
        {
            switch (from)
            {
                case DirectoryInfoBase _:
                    // The comparison ignores case, so renaming "Data" to "data" is treated as a
                    // same-name move. Instead of moving straight onto a name the file system
                    // treats as the same, the directory moves to a random sibling name and then to
                    // the target.
                    if (from.FullName.Equals(to.FullName, StringComparison.OrdinalIgnoreCase))
                    {
                        // handle same-name move
                        var temporaryName = GetTemporaryDirectoryName(((DirectoryInfoBase)from).Parent.FullName);
                        _fileSystem.Directory.Move(from.FullName, temporaryName);
                        _fileSystem.Directory.Move(temporaryName, to.FullName);
                    }
                    else
                        _fileSystem.Directory.Move(from.FullName, to.FullName);
                    break;
                // Only directories and files are handled; any other FileSystemInfoBase leaves the
                // switch without action.
                case FileInfoBase _:
                    _fileSystem.File.Move(from.FullName, to.FullName);
                    break;
            }
        }

        public Task MoveAsync(FileSystemInfoBase from, FileSystemInfoBase to)
        {
            Move(from, to);
            return Task.FromResult(true);
        }

        public void SendToTrash(FileSystemInfoBase fileInfo)
        {
            // Unlike the other operations, this goes through the Visual Basic file API rather than
            // the injected IFileSystem. It sends the item to the Recycle Bin and shows a dialog
            // only on error.
            Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(fileInfo.FullName, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
        }

        private string GetTemporaryDirectoryName(string parentPath)
        {
            var pathBase = _fileSystem.Path;
            // A random name beside the directory keeps the two-step rename on the directory's own
            // volume and is unlikely to collide.
            return pathBase.Combine(parentPath, pathBase.GetRandomFileName());
        }
    }
}
