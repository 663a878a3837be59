/*
 * Builds the dependency maps and candidate package list for an ObjectBrowserContext, from either a
 * loaded workflow project tree or package references plus a restore result. Each public overload
 * first flattens every top-level dependency into the packages beneath it, including the top-level
 * itself. It then feeds each pair to two helpers. One records which top-level dependencies pull in
 * each package; the other records which of a top-level's packages are resolved at their required
 * version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Contracts.Project;
using UiPath.Analyzer.Shared;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Workflow.Shared.Interfaces;
using UiPath.Studio.Workflow.Shared.Project;

namespace UiPath.Studio.Plugin.Workflow.Contracts;

public static class RemoveUnusedDependenciesUtils
{
    /// <summary>
    /// Tree-based overload; ObjectBrowserPackages is project.AllPackages filtered by the predicate,
    /// independent of the two mappings.
    /// </summary>
    public static ObjectBrowserContext GetObjectBrowserContext(IWorkflowProjectModel project, Predicate<ProjectPackage> isObjectBrowserLibrary)
    {
        // Package name to the top-level dependencies containing it, e.g. B under both A and C
        // gives B -> [A, C].
        var projectPackageMapping = new Dictionary<string, IReadOnlyList<string>>();
        // Top-level name to its packages that pass the resolution check; a top-level with none
        // gets no key.
        var topLevelMapping = new Dictionary<string, IReadOnlyList<string>>();

        // top level -> dependencies
        var deps = GetTopLevelDependencies(project) ?? [];
        // A null from the helper (no project root) becomes empty, leaving both maps empty.
        foreach (var (topLevelDepName, flatDependencies) in deps)
        {
            foreach (var subDep in flatDependencies)
            {
                AddSubdependencyToTopLevelMapping(topLevelDepName , subDep.Name, projectPackageMapping);
                AddTopLevelDependencyToResolvedSubDepedencyMapping(topLevelDepName, subDep, topLevelMapping);
            }
        }

        return new ObjectBrowserContext
        {
            ProjectPackageMapping = projectPackageMapping,
            TopLevelDependencyMapping = topLevelMapping,
            ObjectBrowserPackages = project.AllPackages
                .Where(p => isObjectBrowserLibrary(p))
                .ToArray(),
        };
    }

    /// <summary>
    /// Here MinVersion and ResolvedVersion are both set from the same restore version, so only the
    /// unresolved list can drop a package from TopLevelDependencyMapping.
    /// </summary>
    public static ObjectBrowserContext GetObjectBrowserContext(PackageReference[] packageReferences, ProjectRestoreResult projectRestoreResult, Predicate<ProjectPackage> isObjectBrowserLibrary)
    {
        var projectPackageMapping = new Dictionary<string, IReadOnlyList<string>>();
        var topLevelMapping = new Dictionary<string, IReadOnlyList<string>>();

        var deps = GetTopLevelDependencies(packageReferences, projectRestoreResult) ?? [];
        foreach (var (topLevelDepName, flatDependencies) in deps)
        {
            foreach (var subDep in flatDependencies)
            {
                AddSubdependencyToTopLevelMapping(topLevelDepName , subDep.Name, projectPackageMapping);
                AddTopLevelDependencyToResolvedSubDepedencyMapping(topLevelDepName, subDep, topLevelMapping);
            }
        }

        // Restored packages are rebuilt as ProjectPackage values before the predicate sees them; a
        // null Packages list yields an empty array.
        return new ObjectBrowserContext
        {
            ProjectPackageMapping = projectPackageMapping,
            TopLevelDependencyMapping = topLevelMapping,
            ObjectBrowserPackages = projectRestoreResult.Packages?
                .Select(p => new ProjectPackage()
                {
                    Id = p.Package.Id,
                    FullPath = p.FullPath,
                    Assemblies = p.Assemblies
                })
                .Where(p => isObjectBrowserLibrary(p))
                .ToArray() ?? [],
        };
    }

    private static void AddSubdependencyToTopLevelMapping(
        string topLevelDepName,
        string subDepName,
        Dictionary<string, IReadOnlyList<string>> projectPackageMapping)
    {
        if (!projectPackageMapping.TryGetValue(subDepName, out var affectedTopLevel))
        {
            projectPackageMapping.Add(subDepName, [topLevelDepName]);
            return;
        }

        // Values are IReadOnlyList, so a new list with the extra name replaces the old one.
        projectPackageMapping[subDepName] = [.. affectedTopLevel, topLevelDepName];
    }

    private static void AddTopLevelDependencyToResolvedSubDepedencyMapping(
        string topLevelDepName,
        SubDependency subDep,
        Dictionary<string, IReadOnlyList<string>> topLevelMapping)
    {
        // Skips packages marked unresolved, or whose minimum version differs from the resolved one
        // (MinVersion 1.0, ResolvedVersion 1.2 is skipped); a null IsResolved or null MinVersion
        // passes.
        if (subDep.IsResolved == false ||
            (subDep.MinVersion != null && subDep.MinVersion != subDep.ResolvedVersion))
        {
            return;
        }

        if (!topLevelMapping.TryGetValue(topLevelDepName, out var affectedPackages))
        {
            topLevelMapping.Add(topLevelDepName, [subDep.Name]);
            return;
        }

        topLevelMapping[topLevelDepName] = [.. affectedPackages, subDep.Name];
    }

    /// <summary>
    /// Returns null when there are no references or no restored packages.
    /// </summary>
    private static List<TopLevelDependency> GetTopLevelDependencies(PackageReference[] packageReferences, ProjectRestoreResult projectRestoreResult)
    {
        if(packageReferences == null || packageReferences.Length < 1 || projectRestoreResult.Packages == null || projectRestoreResult.Packages.Count < 1)
        {
            return null;
        }

        var dependencies = new List<TopLevelDependency>();

        // Names in Unresolved mark the matching SubDependency as not resolved.
        var unresolved = projectRestoreResult.Unresolved?.ToHashSet() ?? [];

        foreach (var topLevelPackage in packageReferences)
        {
            // Takes the direct dependencies of the first restored package whose Id matches the
            // reference, then appends the reference itself; with no match the list holds only the
            // reference.
            var flatDependencies = projectRestoreResult.Packages
                .Where(p => p.Package.Id == topLevelPackage.Name)
                .Take(1)
                .SelectMany(p => p.Dependencies)
                .Select(d => new SubDependency(d.Name , d.Version, d.Version, !unresolved.Contains(d.Name)))
                .Concat(new[] { new SubDependency(topLevelPackage.Name, topLevelPackage.Version, topLevelPackage.Version, !unresolved.Contains(topLevelPackage.Name)) })
                .ToList()
                .AsReadOnly();

            dependencies.Add(new TopLevelDependency(topLevelPackage.Name, flatDependencies));
        }

        return dependencies;
    }

    private static List<TopLevelDependency> GetTopLevelDependencies(IWorkflowProjectModel project)
    {
        // Without a root there is nothing to walk, so callers get null.
        if (project?.Root == null)
        {
            return null;
        }

        // Top-level dependencies are the children of the root's File-type children; each one's
        // name becomes the top-level name.
        var resolutionDirectories = project.Root.GetChildren()
                                         ?.Where(p => p.ProjectItemType == ProjectItemType.File)
                                         .SelectMany(c => c.GetChildren())
                                     ?? Enumerable.Empty<IProjectItem>();

        var topLevelDependencies  = new List<TopLevelDependency>();

        foreach (var directory in resolutionDirectories)
        {
            var flatDependencies = GetDependenciesRecursive(directory);

            topLevelDependencies.Add(new TopLevelDependency(directory.Name, flatDependencies));
        }

        return topLevelDependencies;
    }

    /// <summary>
    /// Returns the item plus all its descendants, deduplicated by record value equality across all
    /// four fields.
    /// </summary>
    private static HashSet<SubDependency> GetDependenciesRecursive(IProjectItem projectItem)
    {
        var subDeps = new HashSet<SubDependency>();

        if (projectItem?.Name == null)
        {
            return subDeps;
        }

        if (projectItem is DependencyProjectItem dependencyProjectItem)
        {
            subDeps.Add(new SubDependency(projectItem.Name, dependencyProjectItem.MinRequiredVersion, dependencyProjectItem.ResolvedVersion,
                dependencyProjectItem.IsResolved));
        }
        else
        {
            // Plain items carry only a name; with null IsResolved and MinVersion they always pass
            // the resolution check.
            subDeps.Add(new SubDependency(projectItem.Name));
        }

        // A null child list ends recursion on this branch.
        foreach (var child in projectItem.GetChildren() ?? [])
        {
            foreach (var subSubDep in GetDependenciesRecursive(child))
            {
                subDeps.Add(subSubDep);
            }
        }

        return subDeps;
    }

    private sealed record TopLevelDependency(string Name, IReadOnlyCollection<SubDependency> FlatDependencies);

    /// <summary>
    /// Record equality lets the HashSet in GetDependenciesRecursive collapse identical entries.
    /// </summary>
    private sealed record SubDependency(string Name, string MinVersion = null, string ResolvedVersion = null, bool? IsResolved = null);
}
