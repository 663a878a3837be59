using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    /// <summary>
    /// A list of project-relative file paths (such as the project's ignored files) edited in place:
    /// paths are compared as paths (separators and case ignored), and a snapshot tells whether the
    /// list changed since it was taken.
    /// </summary>
    internal class SimpleVirtualFileSystem
    {
        private readonly HashSet<string> _files;
        private readonly IFileSystem _fileSystem;
        private List<string> _snapshot;

        public SimpleVirtualFileSystem(HashSet<string> files, IFileSystem fileSystem)
        {
            _files = files ?? new HashSet<string>();
            _fileSystem = fileSystem;
        }

        public bool Contains(string path) => _files.Any(file => file.IsPathEqual(path));

        public void AddFile(string path)
        {
            if (!Contains(path))
            {
                _files.Add(Normalize(path));
            }
        }

        public void RemoveFile(string path)
        {
            _files.RemoveWhere(file => file.IsPathEqual(path));
        }

        /// <summary>
        /// Removes every file that lies in the folder, at any depth.
        /// </summary>
        public void RemoveFolder(string path)
        {
            _files.RemoveWhere(file => path.IsPathBaseOf(file));
        }

        /// <summary>
        /// Only a path that is in the list is renamed.
        /// </summary>
        public void RenameFile(string oldPath, string newPath)
        {
            if (_files.RemoveWhere(file => file.IsPathEqual(oldPath)) > 0)
            {
                AddFile(newPath);
            }
        }

        public void CreateSnapshot() => _snapshot = _files.ToList();

        /// <summary>
        /// Null when no snapshot was taken.
        /// </summary>
        public bool? HasChangedSinceLastSnapshot()
        {
            if (_snapshot == null)
            {
                return null;
            }

            return _snapshot.Count != _files.Count || _snapshot.Any(file => !Contains(file));
        }

        public void ClearSnapshot() => _snapshot = null;

        private string Normalize(string path) =>
            _fileSystem == null ? path : path.Replace(_fileSystem.Path.AltDirectorySeparatorChar, _fileSystem.Path.DirectorySeparatorChar);
    }
}
