using System.IO.Abstractions;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Ipc.Shared
{
    /// <summary>
    /// The services that every IPC factory needs, handed on together.
    /// </summary>
    public sealed class IpcFactoryBaseServices
    {
        public IpcFactoryBaseServices(IFileSystem fileSystem, IProcessService processService)
        {
            FileSystem = fileSystem;
            ProcessService = processService;
        }

        public IFileSystem FileSystem { get; }

        public IProcessService ProcessService { get; }
    }
}
