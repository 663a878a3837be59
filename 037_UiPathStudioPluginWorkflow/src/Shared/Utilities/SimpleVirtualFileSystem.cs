using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Shared.Utilities
{
    /// <summary>
    /// A list of project files (paths relative to the project, such as the files left out of publishing)
    /// kept as a small file system: files are added, removed and renamed in it, a removed folder takes its
    /// files along, and a snapshot tells whether the list changed since it was taken. The list given is
    /// changed in place.
    /// </summary>
    public class SimpleVirtualFileSystem
    {
        private readonly HashSet<string> _files;
        private readonly IFileSystem _fileSystem;
        private List<string> _snapshot;

        public SimpleVirtualFileSystem(HashSet<string> files, IFileSystem fileSystem)
        {
            _files = files;
            _fileSystem = fileSystem;
        }

        public IReadOnlyCollection<string> Files => _files;

        public bool ContainsFile(string path) => _files.Any(file => file.IsPathEqual(path));

        /// <summary>Adds the file, unless the list already holds it under any spelling of its path.</summary>
        public void AddFile(string path)
        {
            if (!ContainsFile(path))
            {
                _files.Add(path);
            }
        }

        public void RemoveFile(string path)
        {
            _files.RemoveWhere(file => file.IsPathEqual(path));
        }

        /// <summary>Removes every file that lies in the folder, at any depth.</summary>
        public void RemoveFolder(string path)
        {
            _files.RemoveWhere(file => path.IsPathBaseOf(file));
        }

        /// <summary>The file keeps its place in the list under its new path; a file the list lacks stays out.</summary>
        public void RenameFile(string oldPath, string newPath)
        {
            if (_files.RemoveWhere(file => file.IsPathEqual(oldPath)) > 0)
            {
                AddFile(newPath);
            }
        }

        public void CreateSnapshot()
        {
            _snapshot = _files.Select(file => _fileSystem.Path.GetFullPath(file)).ToList();
        }

        /// <summary>Null while no snapshot is taken.</summary>
        public bool? HasChangedSinceLastSnapshot()
        {
            if (_snapshot == null)
            {
                return null;
            }

            var current = _files.Select(file => _fileSystem.Path.GetFullPath(file)).ToList();
            return current.Count != _snapshot.Count
                || current.Any(file => !_snapshot.Any(old => old.IsPathEqual(file)));
        }

        public void ClearSnapshot()
        {
            _snapshot = null;
        }
    }
}
