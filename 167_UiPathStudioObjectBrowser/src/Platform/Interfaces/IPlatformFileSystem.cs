using System.IO.Abstractions;
using System.Threading.Tasks;

namespace UiPath.Studio.ObjectBrowser.Platform.Interfaces
{
    /// <summary>
    /// The file system that the workflow domain's object library writes through: the shell's operations when
    /// they are enabled, else the plain file system.
    /// </summary>
    public interface IPlatformFileSystem
    {
        IFileSystem FileSystem { get; }

        bool IsEnabled { get; }

        Task DeleteDirectoryAsync(string directory);

        Task DeleteFileAsync(string file);

        Task MoveDirectoryAsync(string sourcePath, string destinationPath);

        Task OpenWrite(string file);
    }
}
