/*
 * Plugs the ".git" folder name into the shared DeleteFolderDisconnectService behavior for the Git
 * source control.
 */
using System.IO.Abstractions;
using UiPath.Studio.SourceControl.Shared.Services.Core;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    internal class DisconnectService : DeleteFolderDisconnectService<GitSourceControl>
    {
        public DisconnectService(GitSourceControl sourceControl, IFileSystem fileSystem)
            : base(sourceControl, fileSystem)
        {
        }

        protected override string InnerFolderName => ".git";
    }
}
