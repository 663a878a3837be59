/*
 * Supplies assemblies that the runtime fails to find. The static constructor hooks AssemblyResolve
 * once, on first use of the class. Each failed load then tries the executing assembly's references
 * by name, followed by a name.dll file in each DependencyPaths folder in order. Init replaces the
 * folder list, so a later call overrides an earlier one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
#nullable enable

namespace UiPath.CVLocalServer.Shared;

internal static class AssemblyResolver
{
    static AssemblyResolver()
    {
        AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
    }

    public static string[] DependencyPaths { get; private set; } = [];

    public static void Init(string[] paths)
    {
        DependencyPaths = paths;
    }

    private static Assembly? CurrentDomain_AssemblyResolve(object? sender, ResolveEventArgs args)
    {
        try
        {
            var currentAssembly = Assembly.GetExecutingAssembly();

            var resolvedAssemblyName = Array.Find(currentAssembly.GetReferencedAssemblies(), a => a.Name == args.Name);

            if (resolvedAssemblyName is not null)
                return Assembly.LoadFrom(resolvedAssemblyName.CodeBase!);

            foreach (var dependencyPath in DependencyPaths)
            {
                // Takes the text before the first comma as the file name, so a request for "Foo,
                // Version=..." looks for Foo.dll. A name without a comma makes Substring throw,
                // and the catch returns null.
                var file = Path.Combine(dependencyPath, args.Name.Substring(0, args.Name.IndexOf(",", StringComparison.Ordinal)) + ".dll");

                if (!string.IsNullOrEmpty(file) && File.Exists(file))
                    return Assembly.LoadFrom(file);
            }

            Trace.TraceError("Failed to load assembly: {0}.", args.Name!);

            // Returning null lets the runtime report the load failure.
            return null;
        }
        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());

            return null;
        }
    }
}
