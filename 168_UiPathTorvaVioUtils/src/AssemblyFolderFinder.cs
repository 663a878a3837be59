using System.IO;

namespace UiPath.TorvaVio.Utils
{
    /// <summary>
    /// Paths of the data files that ship beside the assemblies.
    /// </summary>
    internal static class AssemblyFolderFinder
    {
        /// <summary>
        /// The folder that holds this assembly (where it was loaded from, not a shadow copy).
        /// </summary>
        public static string AssemblyFolder => Path.GetDirectoryName(new System.Uri(typeof(AssemblyFolderFinder).Assembly.CodeBase).LocalPath);

        /// <summary>
        /// The relative path (written with backslashes) under the assembly's folder.
        /// </summary>
        public static string BuildPath(string relativePath)
        {
            return Path.Combine(AssemblyFolder, relativePath.Replace('\\', Path.DirectorySeparatorChar));
        }
    }
}
