using System.IO.Abstractions;
using UiPath.Shared;

namespace UiPath.Studio.App.Project
{
    public static class TargetFrameworkBinDirectoryExtensions
    {
        /// <summary>
        /// The folder of the programs built for the framework: the base directory itself for the
        /// .NET Framework (Legacy) ones, else its subfolder named by the framework's moniker.
        /// </summary>
        public static string GetTargetBinDirectory(this TargetFramework targetFramework, IFileSystem fileSystem, string baseDirectory)
        {
            return targetFramework == TargetFramework.Legacy
                ? baseDirectory
                : fileSystem.Path.Combine(baseDirectory, targetFramework.Moniker());
        }
    }
}
