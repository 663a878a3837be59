using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.WorkflowProcessor.CommandLine.Common.Utils
{
    /// <summary>
    /// Loads a package's assemblies from their files; while loading, a dependency that the runtime
    /// can't find is taken from the same list of files by its name.
    /// </summary>
    public class AssemblyResolver
    {
        private readonly LoggingScope _scope;
        private readonly bool _skipFailedAssemblies;

        /// <param name="skipFailedAssemblies">An assembly that fails to load is logged and left out, instead of failing the load.</param>
        public AssemblyResolver(LoggingScope scope, bool skipFailedAssemblies)
        {
            _scope = scope;
            _skipFailedAssemblies = skipFailedAssemblies;
        }

        public IEnumerable<Assembly> LoadDependencies(IEnumerable<string> assemblyPaths)
        {
            var paths = assemblyPaths.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            var byName = paths.GroupBy(path => Path.GetFileNameWithoutExtension(path), StringComparer.OrdinalIgnoreCase)
                .ToDictionary(group => group.Key, group => group.First(), StringComparer.OrdinalIgnoreCase);

            Assembly Resolve(object sender, ResolveEventArgs args)
            {
                var name = new AssemblyName(args.Name).Name;
                return name != null && byName.TryGetValue(name, out var path) ? Assembly.LoadFrom(path) : null;
            }

            AppDomain.CurrentDomain.AssemblyResolve += Resolve;
            try
            {
                var loaded = new List<Assembly>();
                foreach (var path in paths)
                {
                    try
                    {
                        loaded.Add(Assembly.LoadFrom(path));
                    }
                    catch (Exception e) when (_skipFailedAssemblies && (e is BadImageFormatException || e is IOException))
                    {
                        _scope?.Logger.WriteError($"Could not load {path}: {e.Message}");
                    }
                }

                return loaded;
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= Resolve;
            }
        }
    }
}
