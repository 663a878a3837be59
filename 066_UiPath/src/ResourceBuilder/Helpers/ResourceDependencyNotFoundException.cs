using UiPath.ResourceBuilder.Models.FileDefinitions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.ResourceBuilder.Helpers;

/// <summary>
/// Exception thrown when resource dependencies cannot be found.
/// </summary>
public class ResourceDependencyNotFoundException(
    ResourceDependency[] resourceDependencies,
    Dictionary<string, List<string>>? availableResourcesByKind = null,
    Dictionary<string, List<MultiFileSolutionDefinitionProvider.ResourcePathInfo>>? resourcePathsByKind = null) : Exception
{
    /// <summary>
    /// Gets the missing resource dependencies.
    /// </summary>
    public ResourceDependency[] Dependencies { get; } = resourceDependencies;

    /// <summary>
    /// Gets the list of available resources by kind.
    /// </summary>
    public Dictionary<string, List<string>> AvailableResourcesByKind { get; } = availableResourcesByKind ?? [];

    /// <summary>
    /// Gets the resource file paths by kind (if available during processing).
    /// </summary>
    public Dictionary<string, List<MultiFileSolutionDefinitionProvider.ResourcePathInfo>>? ResourcePathsByKind { get; } = resourcePathsByKind;

    /// <summary>
    /// Initializes a new instance of the <see cref="ResourceDependencyNotFoundException"/> class from error.
    /// </summary>
    /// <param name="resourceDependencies">Missing dependencies.</param>
    /// <param name="solutionDefinition">The solution definition containing available resources.</param>
    /// <param name="context">Optional context containing resource path information.</param>
    public ResourceDependencyNotFoundException(
        ResourceDependency[] resourceDependencies,
        SolutionDefinition solutionDefinition,
        ISolutionContext? context = null)
        : this(
            resourceDependencies,
            BuildAvailableResourcesMap(solutionDefinition),
            ExtractResourcePathsByKind(context))
    {
    }

    /// <summary>
    /// Resources are grouped by kind, ignoring case. Names are sorted ignoring case so the error
    /// output stays stable. Duplicate names are kept.
    /// </summary>
    private static Dictionary<string, List<string>> BuildAvailableResourcesMap(SolutionDefinition solutionDefinition)
    {
        return solutionDefinition.Resources
            .GroupBy(r => r.Kind, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(
                g => g.Key,
                g => g.Select(r => r.Name)
                    .OrderBy(n => n, StringComparer.OrdinalIgnoreCase)
                    .ToList(),
                StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Paths are returned only when the context holds a value under this key with the exact
    /// dictionary type. In every other case the result is null.
    /// </summary>
    private static Dictionary<string, List<MultiFileSolutionDefinitionProvider.ResourcePathInfo>>? ExtractResourcePathsByKind(ISolutionContext? context)
    {
        if (context == null)
        {
            return null;
        }

        if (context.Items.TryGetValue(
                "__solution_resource_file_paths_by_kind",
                out var value)
            && value is Dictionary<string, List<MultiFileSolutionDefinitionProvider.ResourcePathInfo>> paths)
        {
            return paths;
        }

        return null;
    }
}
