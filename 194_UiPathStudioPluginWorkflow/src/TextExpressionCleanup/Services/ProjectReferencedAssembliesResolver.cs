/*
 * Builds the set of assemblies offered to text expressions from four sources: the project's
 * referenced files, matched by path against assemblies already loaded in the current AppDomain;
 * two fixed default assemblies; "*Core.dll" files in the execution install directory; and
 * caller-requested assembly names. Each set is widened with the direct references of its members.
 * The project-reference part is cached and rebuilt under a lock only when the list of reference
 * paths changes. GetReferencedAssemblies refreshes that cache before merging it with the per-call
 * sets.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.CSharp.Utilities;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.TextExpressionCleanup.Services;

internal class ProjectReferencedAssembliesResolver : IProjectReferencedAssembliesResolver
{
    /// <summary>
    /// Comma-joined reference paths from the last rebuild. The key is order-sensitive, so the same
    /// paths in a different order also cause a rebuild.
    /// </summary>
    private string _referencedAssembliesKey;
    private IReadOnlyCollection<Assembly> _referencedAssemblies;
    private readonly object _lock = new();
    private readonly IProjectWrapper _projectWrapper;
    private readonly IFileSystem _fileSystem;

    public ProjectReferencedAssembliesResolver(IProjectWrapper projectWrapper, IFileSystem fileSystem)
    {
        _projectWrapper = projectWrapper;
        _fileSystem = fileSystem;
    }

    public IReadOnlyCollection<Assembly> GetValidAssemblies(IEnumerable<string> assembliesNames)
    {
        // Names that MetadataHelper cannot resolve give null and are dropped. Duplicate results
        // are removed.
        return assembliesNames.Select(n => MetadataHelper.GetAssemblyByName(n)).Distinct().Where(a => a != null).ToList();
    }

    public async Task<IReadOnlyCollection<Assembly>> GetReferencedAssemblies(IEnumerable<string> requestedAssembliesNames)
    {
        var referencedAssemblies = await _projectWrapper.GetReferencedAssemblies();
        var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
        RefreshReferencedAssemblies(referencedAssemblies, loadedAssemblies);

        var validRequestedAssemblies = GetValidAssemblies(requestedAssembliesNames);

        // Install-directory and requested assemblies are expanded with their direct references on
        // every call. They are then merged with the cached project set.
        return GetAssembliesWithDependencies(GetAssembliesInInstallDirectory(loadedAssemblies)
            .Union(validRequestedAssemblies)
            .ToList())
            .Union(_referencedAssemblies)
            .Distinct()
            .ToList();
    }

    private void RefreshReferencedAssemblies(IReadOnlyCollection<string> referencedAssemblies, IReadOnlyCollection<Assembly> loadedAssemblies)
    {
        lock (_lock)
        {
            var refAssemblyByLocation = string.Join(",", referencedAssemblies);
            // A call with ["a.dll","b.dll"] stores the key "a.dll,b.dll". A later call with the
            // same list returns here and keeps the cached set.
            if (refAssemblyByLocation == _referencedAssembliesKey)
                return;
            _referencedAssembliesKey = refAssemblyByLocation;

            // References not loaded in this AppDomain map to null here;
            // GetAssembliesWithDependencies later filters those out.
            var assemblies = referencedAssemblies.Select(a => GetAssemblyByLocation(a, loadedAssemblies))
                .Union(GetDefaultAssemblies());
            _referencedAssemblies = GetAssembliesWithDependencies(assemblies);
        }
    }

    private IEnumerable<Assembly> GetAssembliesInInstallDirectory(IReadOnlyCollection<Assembly> loadedAssemblies)
    {
        var installDir = _projectWrapper.GetExecutionInstallDirectory();
        // A missing install directory contributes nothing, and no error is raised.
        if (!_fileSystem.Directory.Exists(installDir))
            return Array.Empty<Assembly>();
        // Matching files that are not already loaded resolve to null and are dropped later.
        return _fileSystem.Directory.GetFiles(installDir, "*Core.dll").Select(a => GetAssemblyByLocation(a, loadedAssemblies)).ToList();
    }

    private static IEnumerable<Assembly> GetDefaultAssemblies()
    {
        return new[] { typeof(UiPath.Activities.Contracts.IWorkflowRuntime).Assembly, typeof(Constants.Project).Assembly, };
    }

    private static Assembly GetAssemblyByLocation(string location, IReadOnlyCollection<Assembly> loadedAssemblies)
    {
        // Dynamic assemblies are excluded before Location is read, since they have no file
        // location.
        return loadedAssemblies.FirstOrDefault(assembly => !assembly.IsDynamic && assembly.Location.IsPathEqual(location));
    }

    private static HashSet<Assembly> GetAssembliesWithDependencies(IEnumerable<Assembly> assemblies)
    {
        // The result holds the inputs plus the direct references MetadataHelper resolves.
        // References of those added dependencies are not followed.
        var nonNullAssemblies = assemblies.Where(a => a != null);
        var result = new HashSet<Assembly>(nonNullAssemblies);
        foreach (var assembly in nonNullAssemblies)
        {
            foreach (var referencedName in assembly.GetReferencedAssemblies())
            {
                var referencedAssembly = MetadataHelper.GetAssemblyByName(referencedName.FullName);
                if (referencedAssembly != null)
                    result.Add(referencedAssembly);
            }
        }
        return result;
    }
}
