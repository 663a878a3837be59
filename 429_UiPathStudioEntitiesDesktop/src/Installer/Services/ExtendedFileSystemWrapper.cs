/*
 * Wraps an extended file system, exposes it as a plain IFileSystem, and turns a refused attempt to
 * begin editing a path into an exception.
 */
using System.IO.Abstractions;
using System.IO;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Entities.Services;
using UiPath.Studio.App.Desktop.Utilities;

namespace UiPath.Studio.Entities.Desktop.Installer.Services
{
    public class ExtendedFileSystemWrapper : IExtendedFileSystemWrapper
    {
        private readonly IOutputLoggerService _outputLoggerService;
        private readonly IExtendedFileSystem _fileSystem;

        public ExtendedFileSystemWrapper(IOutputLoggerService outputLoggerService, IExtendedFileSystem fileSystem)
        {
            _outputLoggerService = outputLoggerService;
            _fileSystem = fileSystem;
        }

        public IFileSystem FileSystem => _fileSystem;

        public async Task BeginEditAsync(string path)
        {
            // The file system reports refusal by returning false, and this becomes an IOException,
            // so callers catch it rather than check a return value; the output logger is passed
            // along to the attempt.
            if (!await _fileSystem.BeginEditAsync(path, _outputLoggerService))
            {
                throw new IOException("Access denied");
            }
        }
    }
}
