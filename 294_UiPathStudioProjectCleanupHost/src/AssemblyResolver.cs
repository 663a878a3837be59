/*
 * Loads each given assembly file into the default load context, one at a time, so a failing path
 * is traced and skipped instead of stopping the rest.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Loader;
using UiPath.Shared;

namespace UiPath.Studio.ProjectCleanup.Host
{
    internal class AssemblyResolver : IAssemblyResolver
    {
        public AssemblyResolver()
        {
        }

        public void LoadAssemblies(IEnumerable<string> referencedAssemblies)
        {
            foreach (var referencedAssembly in referencedAssemblies)
            {
                TryLoadAssembly(referencedAssembly);
            }
        }

        private static System.Reflection.Assembly TryLoadAssembly(string assemblyPath)
        {
            try
            {
                var assemblyInstance = AssemblyLoadContext.Default.LoadFromAssemblyPath(assemblyPath);

                // Reading the custom attributes touches the loaded assembly's metadata, so some
                // load failures can surface here inside the try.
                assemblyInstance.GetCustomAttributes();
                return assemblyInstance;
            }
            catch (Exception e)
            {
                e.Trace($"Failed to load assembly: {assemblyPath}");
            }

            // Null on failure; LoadAssemblies ignores the result either way.
            return null;
        }
    }
}
