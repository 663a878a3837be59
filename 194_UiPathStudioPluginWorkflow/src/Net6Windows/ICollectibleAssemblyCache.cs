using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Shared.Assemblies;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows;

public interface ICollectibleAssemblyCache
{
    void AddOrUpdate( string assemblyName, Assembly assembly, Func<string, Assembly, Assembly> updateValueFactory);

    ICollection<Assembly> GetAssemblies();

    bool TryGetValue(string assemblyName, out Assembly assembly);

    bool TryRemove(string assemblyName, out Assembly assembly);
}
