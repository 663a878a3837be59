using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Studio.Entities.Services;

namespace UiPath.Studio.Workflow.Shared.FileSystem
{
    /// <summary>
    /// The file system of a process with no source control or editor to ask: write access is
    /// always given.
    /// </summary>
    public sealed class NoOpExtendedFileSystemWrapper : IExtendedFileSystemWrapper
    {
        public NoOpExtendedFileSystemWrapper(IFileSystem fileSystem)
        {
            FileSystem = fileSystem;
        }

        public IFileSystem FileSystem { get; }

        public Task BeginEditAsync(string path) => Task.CompletedTask;
    }
}
