using System.Collections.Generic;
using System.IO;
using System.Linq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Contracts.JitCustomTypes;

namespace UiPath.Studio.JitAssemblyCompiler.Services
{
    /// <summary>
    /// The project's compiled custom-types assemblies: the .dll files of its local data's
    /// JitCustomTypes folder.
    /// </summary>
    public sealed class JitAssemblyShellService : IJitAssemblyShellService
    {
        public IEnumerable<string> GetAssemblies(IProject project) => AssembliesIn(project, "JitCustomTypes");

        internal static IEnumerable<string> AssembliesIn(IProject project, string folderName)
        {
            var folder = Path.Combine(project.LocalDataDirectory, folderName);
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.dll").OrderBy(f => f).ToList() : new List<string>();
        }
    }
}
