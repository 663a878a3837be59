using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using UiPath.Studio.Plugin.Workflow;
using UiPath.Studio.Plugin.Workflow.Project.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Workflow.ProjectActivities.Processor.Models;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.Studio.Workflow.ProjectActivities.Processor.Services;

/// <summary>
/// Represents a session that is used to scan the assemblies for the resources.
/// </summary>
internal class ActivitiesResourcesFactorySession
{
    /// <summary>
    /// The map is built once per scan and shared across parallel workers, which only read it.
    /// </summary>
    public ActivitiesResourcesFactorySession(IDictionary<string, List<IAssemblyInfo>> allAssembliesGroupedByDirectory)
    {
        AllAssembliesGroupedByDirectory = allAssembliesGroupedByDirectory;
    }

    public IDictionary<string, List<IAssemblyInfo>> AllAssembliesGroupedByDirectory { get; }

    /// <summary>
    /// resourceAssembly becomes the ViewModelsAssembly of the result, while activitiesAssembly only
    /// seeds the translation search.
    /// </summary>
    public ActivitiesResources Create(IAssemblyInfo activitiesAssembly,
        IAssemblyInfo resourceAssembly,
        IReadOnlyCollection<ActivityMetadataInfo> metadataInfoList)
    {
        return new ActivitiesResources(resourceAssembly)
        {
            Translations = GetTranslations(activitiesAssembly, metadataInfoList, this)
        };
    }

    /// <summary>
    /// Gets all the resource manager names that are present in the given <paramref name="metadataInfoList"/>.
    /// Then it looks into the <paramref name="assemblyInfo"/> and "this" session to find the suitable resource managers.
    /// At the end it returns a combined resource manager of all found <see cref="ResourceManager"/>s.
    /// If no matching resource managers is found, it returns an empty, but not null <see cref="CombinedResourceManager"/>.
    /// </summary>
    private static IResourceManager GetTranslations(IAssemblyInfo assemblyInfo,
        IReadOnlyCollection<ActivityMetadataInfo> metadataInfoList,
        ActivitiesResourcesFactorySession session)
    {
        // Collects every resource manager name the metadata declares; when the plural list is null
        // the single name is used instead, and null names are dropped by OfType.
        var resourceManagerNames = metadataInfoList
            .SelectMany(s => s.AssemblyMetadata.ResourceManagerNames ?? [s.AssemblyMetadata.ResourceManagerName])
            .OfType<string>()
            .Distinct()
            .ToHashSet();

        // Limits the scan to resources named by the metadata, so unrelated resources found in
        // neighbouring assemblies are ignored.
        bool FilterCondition(string name)
        {
            return resourceManagerNames.Contains(name);
        }

        // The activities assembly comes first, so its resource managers come before those of the
        // metadata origin assemblies.
        var affectedAssemblies = new[] { assemblyInfo }
            .Concat(metadataInfoList.Select(s => s.OriginAssembly));

        // Only the directories of these assemblies matter here; each grouped list is used just for
        // its key.
        var byDirMapRootAssemblies = ActivitiesResourcesFactory.GroupAssembliesByDirectory(affectedAssemblies);

        // Widens the search to every session assembly that sits in the same directory as an
        // affected one, since resources may ship in a sibling assembly of the package.
        var assembliesToLook = affectedAssemblies
            .Concat(session.AllAssembliesGroupedByDirectory
                .Where(p => byDirMapRootAssemblies.ContainsKey(p.Key))
                .SelectMany(p => p.Value))
            .Select(s => s.Assembly)
            .Distinct()
            .ToList();

        return ActivitiesResourcesFactory.GetTranslations(assembliesToLook, FilterCondition);
    }
}
