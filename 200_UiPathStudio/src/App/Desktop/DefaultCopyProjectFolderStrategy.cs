using System.IO.Abstractions;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Desktop
{
    /// <summary>Copies a project's folder with all its files and subfolders.</summary>
    public class DefaultCopyProjectFolderStrategy : ICopyProjectFolderStrategy
    {
        private readonly IFileSystem _fileSystem;

        public DefaultCopyProjectFolderStrategy(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public void Copy(string sourceDirectory, string targetDirectory, bool overwrite)
        {
            _fileSystem.Directory.CreateDirectory(targetDirectory);
            foreach (var file in _fileSystem.Directory.GetFiles(sourceDirectory))
            {
                _fileSystem.File.Copy(file, _fileSystem.Path.Combine(targetDirectory, _fileSystem.Path.GetFileName(file)), overwrite);
            }

            foreach (var directory in _fileSystem.Directory.GetDirectories(sourceDirectory))
            {
                Copy(directory, _fileSystem.Path.Combine(targetDirectory, _fileSystem.Path.GetFileName(directory)), overwrite);
            }
        }
    }
}
