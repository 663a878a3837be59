using System.IO;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Services.Core
{
    /// <summary>
    /// Disconnects a repository by deleting the provider's folder inside its root (such as
    /// ".git"), after the provider lets go of the working folder; the project's own files stay.
    /// </summary>
    public abstract class DeleteFolderDisconnectService<TSourceControl> : IDisconnectService
        where TSourceControl : ISourceControlProvider
    {
        protected readonly TSourceControl _sourceControl;
        protected readonly IFileSystem _fileSystem;

        protected DeleteFolderDisconnectService(TSourceControl sourceControl, IFileSystem fileSystem)
        {
            _sourceControl = sourceControl;
            _fileSystem = fileSystem;
        }

        /// <summary>The provider's folder inside the repository root.</summary>
        protected abstract string InnerFolderName { get; }

        public async Task Disconnect(string repositoryRoot)
        {
            if (!string.IsNullOrEmpty(_sourceControl.WorkingFolder))
            {
                await _sourceControl.CloseWorkingFolder();
            }

            var folder = _fileSystem.Path.Combine(repositoryRoot, InnerFolderName);
            if (!_fileSystem.Directory.Exists(folder))
            {
                return;
            }

            // The provider's object files are read-only, which would stop the delete.
            foreach (var file in _fileSystem.Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories))
            {
                _fileSystem.File.SetAttributes(file, FileAttributes.Normal);
            }

            _fileSystem.Directory.Delete(folder, true);
        }
    }
}
