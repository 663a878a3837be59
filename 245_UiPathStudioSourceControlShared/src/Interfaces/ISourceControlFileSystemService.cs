using System;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.FileSystem;

namespace UiPath.Studio.SourceControl.Shared.Interfaces
{
    /// <summary>
    /// The studio's file operations on a versioned project, registered with the extended file system.
    /// </summary>
    public interface ISourceControlFileSystemService : IFileSystemOperations, IServiceRepositoryRegistration, IDisposable
    {
    }
}
