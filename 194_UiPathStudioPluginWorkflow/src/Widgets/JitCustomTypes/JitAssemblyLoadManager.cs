/*
 * Loads JIT-generated assemblies from disk into one named, non-collectible AssemblyLoadContext per
 * manager instance, keeping them apart from the default context without ever unloading them. Any
 * load failure is reported as false with a null assembly instead of an exception.
 */
using System.Reflection;
using System.Runtime.Loader;
using UiPath.Studio.Plugin.Workflow.Shared.JitCustomTypes;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;
using UiPath.Studio.Shared.Assemblies;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes
{
    public class JitAssemblyLoadManager : IJitAssemblyLoadManager
    {
        private const string CustomTypesAssemblyContextName = "CustomTypesAssemblyContext";
        private readonly AssemblyLoadContext _assemblyContext;

        public JitAssemblyLoadManager()
        {
            // Do not unload this context because the registry will
            // keep a reference to the assemblies in this context.
            _assemblyContext = new AssemblyLoadContext(CustomTypesAssemblyContextName, false);
        }

        public bool LoadAssemblyFromPath(string assemblyPath, out Assembly assembly)
        {
            // Set before the try so the out parameter is null on every failure path.
            assembly = null;
            try
            {
                // LoadFromAssemblyPath needs an absolute path; a relative one throws and is caught
                // below, giving false.
                assembly = _assemblyContext.LoadFromAssemblyPath(assemblyPath);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
