using System.Collections.Generic;
using System.IO;
using System.Linq;
using UiPath.Executor.Debugger.Client.Utils;

namespace UiPath.Executor.Debugger.Client.SignalR.Services
{
    /// <summary>The assemblies a compiled project brings with it.</summary>
    public interface IProjectAssembliesDiscoveryService
    {
        IEnumerable<string> GetAssembliesFullPaths(string folder);

        string GetAssemblyFullPath(string projectFolder, string assemblyPath);
    }

    public class ProjectAssembliesDiscoveryService : IProjectAssembliesDiscoveryService
    {
        public IEnumerable<string> GetAssembliesFullPaths(string folder) =>
            string.IsNullOrEmpty(folder) || !Directory.Exists(folder)
                ? Enumerable.Empty<string>()
                : Directory.GetFiles(folder, "*.dll", SearchOption.AllDirectories).Select(CrossPlatformPath.ConvertToUnixPath);

        public string GetAssemblyFullPath(string projectFolder, string assemblyPath) =>
            CrossPlatformPath.Combine(projectFolder, CrossPlatformPath.ConvertToUnixPath(assemblyPath));
    }
}
