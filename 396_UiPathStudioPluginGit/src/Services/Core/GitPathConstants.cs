/*
 * Derives the plugin's settings folder as GitSettings under the product folder, with an SshAuth
 * folder inside it. Both are computed once in the constructor from the injected path constants;
 * the paths are only combined, not created on disk.
 */
using System.IO.Abstractions;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class GitPathConstants : IGitPathConstants
    {
        private const string PluginFolderName = "GitSettings";

        private readonly IFileSystem _fileSystem;
        private readonly IPathConstants _pathConstants;

        public GitPathConstants(IPathConstants pathConstants, IFileSystem fileSystem)
        {
            _pathConstants = pathConstants;
            _fileSystem = fileSystem;
            this.PluginDataFolder = _fileSystem.Path.Combine(_pathConstants.ProductFolder, PluginFolderName);
            this.SshAuthFolder = _fileSystem.Path.Combine(this.PluginDataFolder, "SshAuth");
        }

        public string PluginDataFolder { get; }

        public string SshAuthFolder { get; }
    }
}
