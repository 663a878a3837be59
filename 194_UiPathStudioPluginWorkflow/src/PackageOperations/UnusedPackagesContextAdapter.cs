/*
 * Finds the project packages that no workflow appears to use: each package is converted to a
 * name-plus-assemblies record, the resolver returns the records it considers unused, and those are
 * matched back to the original packages by id. Packages the object browser still reports as used
 * are then removed before the result is returned read-only.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver.Models;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.ObjectBrowser.RemoveUnused;
using UiPath.Studio.ObjectBrowser.Services.Interfaces;
using System;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Plugin.Workflow.PackageOperations;

internal static class UnusedPackagesContextAdapter
{
    public static async Task<IReadOnlyCollection<ProjectPackage>> GetUnusedDependencies(
        IExpressionCompiler expressionCompiler,
        Func<IObjectBrowserInfoService> objectBrowserInfoServiceFactory,
        IReadOnlyCollection<ProjectPackage> assemblies,
        IReadOnlyCollection<IWorkflowModel> workflows,
        CancellationToken ct)
    {
        // A new resolver is created for every call, bound to the supplied expression compiler.
        IUnusedPackagesResolver unusedResolver = new UnusedPackagesResolver(expressionCompiler);

        var packagesWithDependencies = SerializeProjectPackages(assemblies);
        var unusedReferences = await unusedResolver.GetUnusedReferences(workflows, packagesWithDependencies, ct);
        var unusedPackages = DeserializeProjectPackages(assemblies, unusedReferences);

        // The factory is called once here, and only the ids of the packages still considered
        // unused are passed.
        var packageIdsUsedByObjectBrowser = await ObjectBrowserRemoveUnusedUtils.GetUsedByObjectBrowser(objectBrowserInfoServiceFactory(), unusedPackages.Select(s => s.Id));
        unusedPackages.RemoveAll(p => packageIdsUsedByObjectBrowser.Contains(p.Id));

        return unusedPackages.AsReadOnly();
    }

    private static List<PackageWithDependencies> SerializeProjectPackages(IReadOnlyCollection<ProjectPackage> assemblies)
    {
        return assemblies
            .Select(assembly =>
            new PackageWithDependencies()
            {
                Name = assembly.Id,
                Assemblies = assembly.Assemblies
            })
            .ToList();
    }

    /// <summary>
    /// Keeps the input packages whose Id equals some returned record's Name, so the result follows
    /// the input order and holds the original ProjectPackage objects.
    /// </summary>
    private static List<ProjectPackage> DeserializeProjectPackages(IReadOnlyCollection<ProjectPackage> assemblies, List<PackageWithDependencies> packages)
    {
        return assemblies
            .Where(assembly => packages.Any(package => package.Name == assembly.Id))
            .ToList();
    }
}
