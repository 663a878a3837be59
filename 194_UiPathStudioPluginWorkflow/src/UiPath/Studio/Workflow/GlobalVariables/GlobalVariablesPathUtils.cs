using System;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Project;

namespace UiPath.Studio.Workflow.GlobalVariables
{
    /// <summary>
    /// Where the compiled global variables live: their assemblies are generated in the project's
    /// .local/GlobalVariables folder, and each is loaded from a temporary copy so that the real
    /// file is never held open.
    /// </summary>
    internal static class GlobalVariablesPathUtils
    {
        private const string LocalFolderName = ".local";
        private const string VariablesFolderName = "GlobalVariables";
        private const string AssemblyNamePrefix = "GlobalVariables_";

        /// <summary>
        /// The folder is created when it is missing.
        /// </summary>
        public static string GetLocalVariablesDirectory(IFileSystem fileSystem, string projectDirectory)
        {
            var directory = fileSystem.Path.Combine(projectDirectory, LocalFolderName, VariablesFolderName);
            fileSystem.Directory.CreateDirectory(directory);
            return directory;
        }

        public static string GetAssemblyName(string serializationReference) => AssemblyNamePrefix + serializationReference;

        /// <summary>
        /// Copies the assembly, under its own file name, into a new folder of the system's temporary
        /// folder; null when the assembly is missing or the copy fails.
        /// </summary>
        public static string CreateAssemblyTempCopy(IFileSystem fileSystem, string projectDirectory, string assemblyPath)
        {
            try
            {
                if (!fileSystem.File.Exists(assemblyPath))
                {
                    return null;
                }

                var tempDirectory = fileSystem.Path.Combine(fileSystem.Path.GetTempPath(), VariablesFolderName, Guid.NewGuid().ToString("N"));
                fileSystem.Directory.CreateDirectory(tempDirectory);
                var tempPath = fileSystem.Path.Combine(tempDirectory, fileSystem.Path.GetFileName(assemblyPath));
                fileSystem.File.Copy(assemblyPath, tempPath, true);
                return tempPath;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Deletes the generated assemblies of the folder but the one given; a file that can't be
        /// deleted stays.
        /// </summary>
        public static void TryCleanRealAssembliesExcept(IFileSystem fileSystem, string variablesDirectory, string assemblyPath)
        {
            if (!fileSystem.Directory.Exists(variablesDirectory))
            {
                return;
            }

            foreach (var file in fileSystem.Directory.GetFiles(variablesDirectory, AssemblyNamePrefix + "*.dll").Where(file => !file.IsPathEqual(assemblyPath)))
            {
                try
                {
                    fileSystem.File.Delete(file);
                }
                catch (Exception)
                {
                    // Still loaded or locked: it is cleaned at a later load.
                }
            }
        }
    }
}
