/*
 * Opens embedded manifest resources by prefixing the resource name with the assembly's simple name
 * and a dot. All three Read overloads resolve an Assembly and pass it to ReadInternal.
 * ReadInternal caches each assembly's simple name in a dictionary, which the constructor can fill
 * in advance.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Reflection;

namespace UiPath.ResourceBuilder.Services;

public class EmbeddedFileReader : IEmbeddedFileReader
{
    private readonly Dictionary<Assembly, string> _assemblyNames;

    public EmbeddedFileReader() : this(Array.Empty<Assembly>())
    {
    }

    public EmbeddedFileReader(IEnumerable<Assembly> assembliesToPreload)
    {
        _assemblyNames = new Dictionary<Assembly, string>();
        foreach (var assembly in assembliesToPreload)
        {
            // Add throws if the preload list contains the same assembly twice.
            _assemblyNames.Add(assembly, assembly.GetName().Name);
        }
    }

    public Stream Read<T>(string resource)
    {
        Assembly assembly = typeof(T).Assembly;
        return ReadInternal(assembly, resource);
    }

    public Stream Read(Assembly assembly, string resource)
    {
        return ReadInternal(assembly, resource);
    }

    public Stream Read(string assemblyName, string resource)
    {
        Assembly assembly = Assembly.Load(assemblyName);
        return ReadInternal(assembly, resource);
    }

    internal Stream ReadInternal(Assembly assembly, string resource)
    {
        if (!_assemblyNames.ContainsKey(assembly))
        {
            _assemblyNames[assembly] = assembly.GetName().Name;
        }

        // For assembly name "Foo" and resource "a.json" this asks for "Foo.a.json"; the result is
        // null when no such resource exists.
        return assembly.GetManifestResourceStream(_assemblyNames[assembly] + "." + resource);
    }
}
