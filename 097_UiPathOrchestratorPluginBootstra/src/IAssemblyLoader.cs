using System.Reflection;

namespace UiPath.Orchestrator.PluginBootstrap
{
    /// <summary>
    /// Loads plugin assemblies; AssemblyLoader is the plain implementation over Assembly.
    /// </summary>
    public interface IAssemblyLoader
    {
        Assembly LoadFrom(string assemblyFile);
    }
}
