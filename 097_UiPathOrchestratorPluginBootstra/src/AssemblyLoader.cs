/*
 * Forwards each load request to the matching static Assembly method, putting assembly loading
 * behind IAssemblyLoader.
 */
using Abp.Dependency;
using System.Reflection;

namespace UiPath.Orchestrator.PluginBootstrap
{
    public sealed class AssemblyLoader : IAssemblyLoader
    {
        /// <summary>
        /// Uses Assembly.LoadFile, which loads from the exact path given.
        /// </summary>
        public Assembly LoadFrom(string assemblyFile) => Assembly.LoadFile(assemblyFile);

        public Assembly Load(AssemblyName assemblyName) => Assembly.Load(assemblyName);

        public Assembly Load(string assemblyName) => Assembly.Load(assemblyName);

        public Assembly Load(byte[] rawAssembly) => Assembly.Load(rawAssembly);
    }
}
