using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

namespace UiPath.TestManagementHub.Common;

/// <summary>
/// Loads the assemblies of a plug-in folder. A file whose assembly is already loaded by name gives
/// that assembly, so the parts that the program and its plug-ins share are loaded once; a file that
/// is no .NET assembly is skipped, and a missing folder gives none.
/// </summary>
public class DefaultAssemblyProvider
{
    public IEnumerable<Assembly> GetAssemblies(string path, bool includeSubdirectories)
    {
        if (!Directory.Exists(path))
        {
            return Array.Empty<Assembly>();
        }

        var searchOption = includeSubdirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
        var assemblies = new List<Assembly>();
        foreach (var file in Directory.EnumerateFiles(path, "*.dll", searchOption).OrderBy(f => f, StringComparer.Ordinal))
        {
            AssemblyName name;
            try
            {
                name = AssemblyName.GetAssemblyName(file);
            }
            catch (BadImageFormatException)
            {
                continue;
            }

            var assembly = AssemblyLoadContext.Default.Assemblies.FirstOrDefault(a => AssemblyName.ReferenceMatchesDefinition(a.GetName(), name))
                ?? AssemblyLoadContext.Default.LoadFromAssemblyPath(Path.GetFullPath(file));
            if (!assemblies.Contains(assembly))
            {
                assemblies.Add(assembly);
            }
        }

        return assemblies;
    }
}
