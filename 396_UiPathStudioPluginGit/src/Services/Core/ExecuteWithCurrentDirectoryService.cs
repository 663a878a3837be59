/*
 * Runs a function with the current directory temporarily set to a given folder and returns its
 * result. The previous directory is restored in finally, so it comes back even when the function
 * throws.
 */
using System;
using System.IO.Abstractions;
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class ExecuteWithCurrentDirectoryService : IExecuteWithCurrentDirectoryService
    {
        private readonly IFileSystem _fileSystem;

        public ExecuteWithCurrentDirectoryService(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public T Execute<T>(string workingDirectory, Func<T> func)
        {
            var currentDir = _fileSystem.Directory.GetCurrentDirectory();
            try
            {
                _fileSystem.Directory.SetCurrentDirectory(workingDirectory);
                return func();
            }
            finally
            {
                _fileSystem.Directory.SetCurrentDirectory(currentDir);
            }
        }
    }
}
