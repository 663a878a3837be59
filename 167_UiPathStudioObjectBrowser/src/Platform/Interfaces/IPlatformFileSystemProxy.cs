using UiPath.Studio.Plugin.Workflow.Services;

namespace UiPath.Studio.ObjectBrowser.Platform.Interfaces
{
    /// <summary>
    /// Shell-domain side of the file system bridge: runs the workflow domain's file operations through the
    /// shell's file system (and its operations, such as source control), across the app domain boundary.
    /// </summary>
    public interface IPlatformFileSystemProxy
    {
        /// <summary>True when the shell's file system has operations of its own to run.</summary>
        bool IsEnabled { get; }

        AppDomainAwaitable<bool> DeleteDirectoryAsync(string directory);

        AppDomainAwaitable<bool> DeleteFileAsync(string file);

        AppDomainAwaitable<bool> MoveDirectoryAsync(string sourcePath, string destinationPath);

        AppDomainAwaitable<bool> OpenWrite(string file);
    }
}
