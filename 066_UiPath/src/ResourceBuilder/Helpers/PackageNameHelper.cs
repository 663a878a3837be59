using System;
using System.Collections.Generic;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using Microsoft.Extensions.Logging;

namespace UiPath.ResourceBuilder.Helpers;

/// <summary>
/// Helper class for handling NuGet package name changes.
/// </summary>
public class PackageNameHelper
{
    private readonly ILogger _logger;
    /// <summary>
    /// The generated name is capped at 100 characters, and two of them go to the dots that join the
    /// three parts.
    /// </summary>
    private const int MaxLength = 100;
    private const int SeparationCharactersNo = 2;

    /// <summary>
    /// Initializes a new instance of the <see cref="PackageNameHelper"/> class.
    /// </summary>
    /// <param name="logger">Logger instance for diagnostic logging.</param>
    public PackageNameHelper(ILogger logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Changes the package name of a process resource based on solution and project names.
    /// </summary>
    /// <param name="processResource">The resource definition to update.</param>
    /// <param name="solutionName">The solution name to use in the package name.</param>
    /// <param name="projectName">The project name to use in the package name.</param>
    /// <param name="oldSolutionName">The old solution name to check against.</param>
    /// <param name="oldProjectName">The old project name to check against.</param>
    /// <returns>True if the package name was changed; otherwise, false.</returns>
    public bool ChangePackageName(ResourceDefinition processResource, string? solutionName, string projectName, string oldSolutionName, string? oldProjectName = null)
    {
        _logger.LogDebug("Starting package name change for resource '{ResourceName}' with solution '{SolutionName}' and project '{ProjectName}'", processResource.Name, solutionName, projectName);

        if (string.IsNullOrEmpty(solutionName))
        {
            _logger.LogWarning("Solution name is null or empty, skipping package name change for resource '{ResourceName}'", processResource.Name);
            return false;
        }

        // When the key is missing it is added with a null value, so the check below sees an empty
        // name and always writes the new one.
        if (!processResource.Spec.TryGetValue("packageName", out var oldPackageName))
        {
            _logger.LogDebug("Package name property not found in resource '{ResourceName}', adding new entry", processResource.Name);
            processResource.Spec.Add("packageName", null);
        }

        var packageName = oldPackageName?.ToString();
        _logger.LogDebug("Current package name for resource '{ResourceName}': '{CurrentPackageName}'", processResource.Name, packageName);

        var packageType = GetPackageType(processResource.Type);
        // Each side gets half of what remains after the type and the two dots. For type "process"
        // (7 characters), (100 - 2 - 7) / 2 = 45. When the type is null, the lifted arithmetic
        // yields null and GetValueOrDefault gives 0.
        var truncatedValue = (MaxLength - SeparationCharactersNo - packageType?.Length).GetValueOrDefault() / SeparationCharactersNo;
        
        var newPackageName = $"{solutionName.Truncate(truncatedValue)}.{packageType}.{projectName.Truncate(truncatedValue)}".SanitizeNuGetPackageName();
        // Without an old project name, the resource name stands in for the project part of the
        // previously generated name.
        var oldProjectNameValue = oldProjectName ?? processResource.Name;
        // The old name is built with the same truncation and sanitizing as the new one, so that a
        // name generated earlier compares equal.
        var oldGeneratedPackageName = $"{oldSolutionName.Truncate(truncatedValue)}.{packageType}.{oldProjectNameValue.Truncate(truncatedValue)}".SanitizeNuGetPackageName();

        _logger.LogDebug("Generated new package name: '{NewPackageName}', old generated package name: '{OldGeneratedPackageName}'", newPackageName, oldGeneratedPackageName);

        // The name is overwritten only when it is empty or still equals the name generated from
        // the old solution and project, ignoring case. A name edited by hand is left alone.
        if (string.IsNullOrEmpty(packageName) || packageName.Equals(oldGeneratedPackageName, StringComparison.OrdinalIgnoreCase))
        {
            processResource.Spec["packageName"] = newPackageName;
            _logger.LogInformation("Updated package name for resource '{ResourceName}' from '{OldPackageName}' to '{NewPackageName}'", processResource.Name, packageName, newPackageName);
            return true;
        }

        _logger.LogInformation("Package name for resource '{ResourceName}' was not changed. Current: '{CurrentPackageName}', Expected old: '{OldGeneratedPackageName}'", processResource.Name, packageName, oldGeneratedPackageName);
        return false;
    }

    /// <summary>
    /// Static map from process resource types to their corresponding package types.
    /// </summary>
    private static readonly Dictionary<string, string> ProcessTypeToPackageTypeMap = 
        new(StringComparer.OrdinalIgnoreCase)
        {
            { "processOrchestration", "agentic" }
        };

    private static string? GetPackageType(string? processResourceType)
    {
        // Null or empty types come back unchanged, so a missing type adds no package-type text.
        if (string.IsNullOrEmpty(processResourceType))
        {
            return processResourceType;
        }

        // Types without an entry in the map are used as their own package type.
        return ProcessTypeToPackageTypeMap.TryGetValue(processResourceType, out var packageType)
            ? packageType
            : processResourceType;
    }
}
