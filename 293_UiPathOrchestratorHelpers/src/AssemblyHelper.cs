/*
 * Loads assemblies for the given AppDomain from one directory by handling its AssemblyResolve
 * event between construction and Dispose. Each request is cut to its simple name, probed as
 * name.dll then name.exe, and the first existing file is loaded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UiPath.Orchestrator.Helpers;

public sealed class AssemblyHelper : MarshalByRefObject, IDisposable
{
    /// <summary>
    /// Probe order matters: for Foo, Foo.dll is tried before Foo.exe.
    /// </summary>
    private static readonly string[] Extensions = { ".dll", ".exe" };

    private readonly AppDomain _appDomain;
    private readonly string _directory;
    private readonly Dictionary<string, Assembly> _lookupCache;

    public AssemblyHelper(AppDomain appDomain, string directory)
    {
        _appDomain = appDomain;
        _directory = directory;
        _lookupCache = new Dictionary<string, Assembly>();
        _appDomain.AssemblyResolve += Resolve;
    }

    public void Dispose()
    {
        _appDomain.AssemblyResolve -= Resolve;
    }

    private Assembly Resolve(object sender, ResolveEventArgs args)
    {
        var assemblyName = new AssemblyName(args.Name);
        return LoadAssembly(assemblyName.Name);
    }

    private Assembly LoadAssembly(string assemblySimpleName)
    {
        if (_lookupCache.TryGetValue(assemblySimpleName, out var resolved))
        {
            return resolved;
        }

        string path = null;
        try
        {
            path = Extensions.Select(ext => Path.Combine(_directory, assemblySimpleName + ext))
                .FirstOrDefault(File.Exists);
            if (!string.IsNullOrWhiteSpace(path))
            {
                resolved = Assembly.LoadFile(path);
            }
        }
        catch (Exception ex)
        {
            // A load failure is reported but not thrown, and resolved stays null, so the runtime
            // moves on to the next resolver.
            Trace.Fail(ex.ToString());
        }

        Trace.WriteLine(resolved is null ? $"Resolution for '{assemblySimpleName}' failed, passed down to next resolver" : $"Resolved '{assemblySimpleName}' to '{path}'");

        // Misses are cached as null too, so later requests for this name return the cached result
        // without probing the disk again.
        _lookupCache[assemblySimpleName] = resolved;

        return resolved;
    }
}
