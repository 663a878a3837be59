using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using UiPath.Studio.Plugin.Workflow;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Workflow.ProjectActivities.Processor.Models;

namespace UiPath.Studio.Workflow.ProjectActivities.Processor.Services;

internal static class ActivitiesResourcesFactory
{
    private const string ResourceSuffix = ".resources";

    /// <summary>
    /// Without a filter, every embedded resource of the assembly is taken.
    /// </summary>
    public static ActivitiesResources Create(IAssemblyInfo resourceAssembly)
    {
        return new ActivitiesResources(resourceAssembly)
        {
            Translations = GetTranslations([resourceAssembly.Assembly])
        };
    }

    public static ActivitiesResourcesFactorySession CreateSession(IReadOnlyCollection<IAssemblyInfo> allAssemblies)
    {
        return new ActivitiesResourcesFactorySession(GroupAssembliesByDirectory(allAssemblies));
    }

    /// <summary>
    /// From the candidate assemblies, it scans the assemblies for the resources and creates a combined resource manager.
    /// Only one resource manager can exist for a given assembly type.
    /// Therefore, each time the import process reaches a new resource manager,
    /// it will create a combined resource manager from which it will pick the resources,
    /// but it might use only one resource manager at the end.
    /// </summary>
    internal static IResourceManager GetTranslations(IReadOnlyCollection<Assembly> candidateAssemblies, Func<string, bool>? filter = null)
    {
        // Order follows candidateAssemblies, and within each assembly the manifest order, which
        // decides lookup priority when several managers are combined.
        var resourceManagers = new List<ResourceManager>();
        foreach (var assembly in candidateAssemblies)
        {
            var translations = GetTranslations(assembly, filter);
            resourceManagers.AddRange(translations);
        }

        // With no managers found this stays null, and the wrapper receives null rather than an
        // empty combined manager.
        var resourceManager = resourceManagers.FirstOrDefault() as ResourceManager;
        // A single manager is used directly; only two or more are wrapped so lookups fall through
        // them in order.
        if (resourceManagers.Count > 1)
        {
            var combinedResourceManager = new CombinedResourceManager();
            foreach (var source in resourceManagers)
            {
                combinedResourceManager.AddSource(source);
            }

            resourceManager = combinedResourceManager;
        }

        return new ResourceManagerWrapper(resourceManager);
    }

    internal static IDictionary<string, List<IAssemblyInfo>> GroupAssembliesByDirectory(IEnumerable<IAssemblyInfo> assemblies)
    {
        // Assemblies with no directory part in their path share the empty-string key instead of
        // being dropped.
        return assemblies
            .Select(s => (Path.GetDirectoryName(s.Path) ?? string.Empty, s))
            .GroupBy(s => s.Item1)
            .ToDictionary(g => g.Key, g => g.Select(s => s.s).ToList());
    }

    /// <summary>
    /// A manifest name such as "A.Strings.resources" becomes the base name "A.Strings"; a null
    /// filter accepts every resource.
    /// </summary>
    private static IEnumerable<ResourceManager> GetTranslations(Assembly assembly, Func<string, bool>? filter = null)
    {
        // Lazy sequence: the manifest is read and managers are created only when the caller
        // enumerates it.
        return assembly
            .GetManifestResourceNames()
            .Where(s => s.EndsWith(ResourceSuffix))
            .Select(s => s.Substring(0, s.Length - ResourceSuffix.Length))
            .Where(resource => filter?.Invoke(resource) ?? true)
            .Select(resource => (resource, new ResourceManager(resource, assembly)))
            .Select(a => a.Item2);
    }
}
