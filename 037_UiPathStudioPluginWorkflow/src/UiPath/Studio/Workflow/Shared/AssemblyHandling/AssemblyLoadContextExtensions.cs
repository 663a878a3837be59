using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Workflow.Shared.AssemblyHandling
{
    public static class AssemblyLoadContextExtensions
    {
        /// <summary>
        /// The context's assemblies that can hold activities (System.Activities and those that
        /// reference it).
        /// </summary>
        public static IReadOnlyCollection<Assembly> GetActivitiesAssemblies(this AssemblyLoadContext context) =>
            context.Assemblies.Where(assembly => assembly.HasSystemActivitiesReference()).ToList();
    }

    /// <summary>
    /// Short assembly names, read once per assembly (reading the name parses it each time).
    /// </summary>
    public static class AssemblyNameCache
    {
        private static readonly ConcurrentDictionary<Assembly, string> s_shortNames = new ConcurrentDictionary<Assembly, string>();

        public static string GetCachedShortName(Assembly assembly) =>
            s_shortNames.GetOrAdd(assembly, a => a.GetName().Name);
    }
}
