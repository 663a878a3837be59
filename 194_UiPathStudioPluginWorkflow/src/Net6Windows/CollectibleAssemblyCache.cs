/*
 * Keeps a thread-safe map from an assembly's simple name to its loaded Assembly. The constructor
 * registers the instance with the project assembly assistant, so the same map also serves as a
 * project assembly provider. Entries are added, replaced, looked up and removed by name, and no
 * assembly paths are reported for any project directory.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Shared.Assemblies;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows;

internal class CollectibleAssemblyCache : ICollectibleAssemblyCache, IProjectAssemblyProvider
{
    private readonly ConcurrentDictionary<string, Assembly> _localAssemblies =
        new ConcurrentDictionary<string, Assembly>();

    public CollectibleAssemblyCache(IProjectAssemblyAssistant projectAssemblyAssistant)
    {
        projectAssemblyAssistant.RegisterProjectAssemblyProvider(this);
    }
    
    /// <summary>
    /// Returns a separate array of the current values, whereas GetAssemblies below hands out the
    /// dictionary's Values collection.
    /// </summary>
    public IReadOnlyCollection<Assembly> Assemblies => _localAssemblies.Values.ToArray();
    
    public void AddOrUpdate(
        string assemblyName,
        Assembly assembly,
        Func<string, Assembly, Assembly> updateValueFactory)
    {
        // When the name is already present, updateValueFactory gets the name and the stored
        // assembly, and its result replaces the entry.
        _localAssemblies.AddOrUpdate(assemblyName, assembly, updateValueFactory);
    }

    public ICollection<Assembly> GetAssemblies()
    {
        return _localAssemblies.Values;
    }

    public IReadOnlyCollection<string> GetAssembliesPaths(string projectDirectory)
    {
        return Array.Empty<string>();
    }

    public bool TryGetValue(string assemblyName, out Assembly assembly)
    {
        return _localAssemblies.TryGetValue(assemblyName, out assembly);
    }

    public bool TryRemove(string assemblyName, out Assembly assembly)
    {
        return _localAssemblies.TryRemove(assemblyName, out assembly);
    }
}
