using System;
using System.IO;

namespace UiPath.Shared
{
    /// <summary>
    /// Where the running program is installed, and the folders of the programs and assemblies that ship
    /// beside it.
    /// </summary>
    internal static class Deployment
    {
        public static string InstallationDirectory => AppContext.BaseDirectory;

        /// <summary>The folder of the named program or assembly set, beside the running program.</summary>
        public static string GetAppDirectoryPath(string appName) => Path.Combine(InstallationDirectory, appName);
    }
}
