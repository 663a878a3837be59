/*
 * Finds plugin types in assemblies loaded from a Connectors folder beside the running assembly,
 * and creates instances of them. The assembly list is loaded once on first use and reused by every
 * later lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UiPath.TestManagementHub.Common;

namespace UiPath.TestManagementHub.WebAPI.Plugins
{
    public static class PluginAssemblyLoader
    {
        private static IEnumerable<Assembly> _assemblies;
        private static string PluginLocation => Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Connectors");
        private static IEnumerable<Assembly> Assemblies => _assemblies ??= new DefaultAssemblyProvider().GetAssemblies(PluginLocation, true);

        public static IEnumerable<Type> GetImplementations<T>() => GetImplementations(typeof(T));
        public static IEnumerable<Type> GetImplementations(Type type)
        {
            var result = new List<Type>();

            foreach (var assembly in Assemblies)
            {
                var types = assembly.GetExportedTypes();
                foreach (var t in types)
                {
                    // Matches the type itself or any type that derives from or implements it, then
                    // keeps only concrete classes so that each result can be instantiated.
                    if (type.GetTypeInfo().IsAssignableFrom(t))
                    {
                        if (t.GetTypeInfo().IsClass && !t.GetTypeInfo().IsAbstract)
                        {
                            result.Add(t);
                        }
                    }
                }
            }

            return result;
        }

        public static List<T> GetInstances<T>()
        {
            var result = new List<T>();

            var implementations = GetImplementations<T>();

            foreach (var implementation in implementations)
            {
                // Uses the public parameterless constructor, and each call creates fresh
                // instances.
                var instance = (T)Activator.CreateInstance(implementation);
                result.Add(instance);
            }

            return result;
        }
    }
}
