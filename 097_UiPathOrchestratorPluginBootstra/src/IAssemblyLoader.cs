using System.Reflection;

namespace UiPath.Orchestrator.PluginBootstrap
{
    /// <summary>
    /// Loads assemblies; AssemblyLoader is the plain implementation over Assembly.
    /// </summary>
    public interface IAssemblyLoader
    {
        Assembly LoadFrom(string assemblyFile);

        Assembly Load(AssemblyName assemblyName);

        Assembly Load(string assemblyName);

        Assembly Load(byte[] rawAssembly);
    }
}
