using System;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Studio.Shared.Interfaces;

namespace UiPath.Studio.Shared.Services
{
    public class CaseSensitivePathService : ICaseSensitivePathService
    {
        private readonly IFileSystem _fileSystem;

        public CaseSensitivePathService(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public string Resolve(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            var fullPath = _fileSystem.Path.GetFullPath(path);
            var root = _fileSystem.Path.GetPathRoot(fullPath);
            var result = root;
            var parts = fullPath.Substring(root.Length).Split(new[] { _fileSystem.Path.DirectorySeparatorChar, _fileSystem.Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            var exists = true;
            foreach (var part in parts)
            {
                string match = null;
                if (exists && _fileSystem.Directory.Exists(result))
                {
                    match = _fileSystem.Directory.EnumerateFileSystemEntries(result)
                        .Select(entry => _fileSystem.Path.GetFileName(entry))
                        .FirstOrDefault(name => string.Equals(name, part, StringComparison.OrdinalIgnoreCase));
                }

                exists = match != null;
                result = _fileSystem.Path.Combine(result, match ?? part);
            }

            return result;
        }
    }
}
